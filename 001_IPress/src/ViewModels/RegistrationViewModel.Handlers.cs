/*
 * Handles the terms-of-use dialog buttons: accepting or declining sets the acceptance flag, and
 * all three hide the dialog.
 */
namespace IPress.ViewModels
{
    public partial class RegistrationViewModel
    {
        private void OnTermsOfUseAccepted()
        {
            AcceptsTermsOfUse = true;
            IsTermsOfUseDialogVisible = false;
        }

        private void OnTermsOfUseDeclined()
        {
            AcceptsTermsOfUse = false;
            IsTermsOfUseDialogVisible = false;
        }

        /// <summary>
        /// Closing the dialog leaves AcceptsTermsOfUse as it was.
        /// </summary>
        private void OnCloseTermsOfUseDialog()
        {
            IsTermsOfUseDialogVisible = false;
        }
    }
}
