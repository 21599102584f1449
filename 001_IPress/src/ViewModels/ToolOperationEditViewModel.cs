/*
 * Lets the user edit the comment on one project operation of a tool. On appearing, it checks that
 * the operation, the tool serial number and the project id were assigned, then copies the stored
 * comment into the bound input. On disappearing, it sends the trimmed input to the server through
 * the API service, unless the view is read-only or the text is unchanged. Callers must set these
 * properties before the page appears, or OnAppearing throws.
 */
using System;
using IPress.Models;
using IPress.Services;
using Zenmebex.Communication.BluetoothLE;
using Xamarin.Forms;
using Zenmebex.Logging;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using IPress.Resources;

namespace IPress.ViewModels
{
    public class ToolOperationEditViewModel : ToolInfoViewModelBase
    {
        #region Fields

        private int _projectId;
        private string _toolSerialNumber;
        private ProjectOperation _operation;
        private string _inputComment;
        private bool _isReadOnly;

        private readonly ApiCommunicationService _apiService;

        #endregion Fields

        #region Properties

        public int ProjectId { get => _projectId; set => Set(ref _projectId, value); }

        public string ToolSerialNumber { get => _toolSerialNumber; set => Set(ref _toolSerialNumber, value); }

        public ProjectOperation Operation { get => _operation; set => Set(ref _operation, value); }

        public string InputComment { get => _inputComment; set => Set(ref _inputComment, value); }

        public bool IsReadOnly { get => _isReadOnly; set => Set(ref _isReadOnly, value); }

        #endregion Properties

        public ToolOperationEditViewModel(ApiCommunicationService apiService, ToolCommunicationService toolCommunicationService)
            : base(toolCommunicationService)
        {
            _apiService = apiService;
        }

        public override void OnAppearing()
        {
            if (Operation == null)
                throw new ArgumentNullException(nameof(Operation));

            if (ToolSerialNumber == null)
                throw new ArgumentNullException(nameof(ToolSerialNumber));

            // An empty serial number is rejected separately from null, and the exception message
            // is just the property name.
            if (ToolSerialNumber.Length == 0)
                throw new ArgumentException(nameof(ToolSerialNumber));

            if (ProjectId == 0)
                throw new ArgumentException(nameof(ProjectId));

            // Seeding the input with the stored comment lets an untouched comment compare equal
            // when the view is left, so no request is sent.
            InputComment = Operation.Comment;

            base.OnAppearing();
        }

        public override void OnDisapppearing()
        {
            // Null input counts as empty, and trimming means " note " against a stored "note"
            // counts as unchanged; a null stored comment never equals the input, so leaving then
            // always sends a request.
            var newComment = (InputComment ?? string.Empty).Trim();
            if (IsReadOnly || newComment.Equals(Operation.Comment))
                return;

            IsLoading = true;
            // GetResult blocks the calling thread until the server answers, while Task.Run keeps
            // the async call's continuations off that blocked thread's context.
            var response = System.Threading.Tasks.Task.Run(() => _apiService.EditProjectStepOperationAsync(
                ProjectId,
                ToolSerialNumber,
                Operation.OperationNumber,
                newComment
                )).GetAwaiter().GetResult();
            IsLoading = false;

            // On failure only a dialog is shown; Operation.Comment is not changed here.
            if (response.Result != HttpResult.Success)
                App.ShowDialog(DialogType.Error, Resources.Resources.ErrorContactingServer);
        }
    }
}
