/*
 * Turns a ProjectStatus into a boolean for visibility bindings by comparing it with the status
 * named in the converter parameter; one-way only.
 */
using System;
using IPress.Models;

namespace IPress.Converters
{
    using System.Globalization;

    using Xamarin.Forms;

    public class ProjectStatusVisibilityConverter : IValueConverter
    {
        public ProjectStatusVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ProjectStatus)
            {
                var projectStatus = (ProjectStatus)value;
                // The parameter is matched after ToUpperInvariant, so "active", "Active" and
                // "ACTIVATED" all test for Active.
                if (parameter is string && !string.IsNullOrEmpty(parameter as string))
                {
                    switch (((string)parameter).ToUpperInvariant())
                    {
                        case "NEW":
                            return projectStatus == ProjectStatus.New;
                        case "ACTIVE":
                        case "ACTIVATED":
                            return projectStatus == ProjectStatus.Active;
                        case "PAUSED":
                            return projectStatus == ProjectStatus.Paused;
                        case "CLOSED":
                            return projectStatus == ProjectStatus.Closed;
                        case "SYNCHRONIZING":
                            // True for every status except the enum's default, the member whose
                            // underlying value is zero.
                            return projectStatus != default(ProjectStatus);
                    }
                }
            }

            // Non-status values, missing or empty parameters and unrecognised names all give
            // false, hiding the element.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
