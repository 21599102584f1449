// Stand-in for Android's launcher and the phone's screen and touch: the screen as text. Walks the Xamarin.Forms element
// tree (LogicalChildren) of a page and lists what a user sees: labels, and numbered what takes a tap or typing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using IPress.Controls;
using Xamarin.Forms;

namespace Android.Host
{
    /// <summary>A numbered element of the screen: Kind is "tap", "type", "check" or "item".</summary>
    public sealed class ScreenItem
    {
        internal ScreenItem(int number, string kind, string text, Element element)
        {
            Number = number;
            Kind = kind;
            Text = text;
            Element = element;
        }

        public int Number { get; }

        public string Kind { get; }

        public string Text { get; }

        internal Element Element { get; }

        public override string ToString() => $"[{Number}] {Kind}: {Text}";
    }

    /// <summary>Renders one page (on the main thread) into indented lines; collects the numbered elements.</summary>
    internal sealed class ScreenRenderer
    {
        string lastLabel;

        public List<ScreenItem> Items { get; } = new List<ScreenItem>();

        /// <summary>Whether a running activity indicator is visible.</summary>
        public bool Busy { get; private set; }

        public List<string> Render(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return new List<string>();
            switch (element)
            {
                case Label label:
                    var lines = Lines(LabelText(label));
                    if (lines.Count > 0)
                        lastLabel = string.Join(" ", lines);
                    return lines;
                case InputView input:
                    {
                        var text = input.Text ?? "";
                        if (input is Entry entry && entry.IsPassword)
                            text = new string('*', text.Length);
                        // Its item's text: its placeholder, or else the label above it (what the user reads as its name).
                        var n = Add("type", input.Placeholder ?? lastLabel ?? "", element);
                        var line = $"[{n}] type: \"{text}\"";
                        if (string.IsNullOrEmpty(input.Text) && !string.IsNullOrEmpty(input.Placeholder))
                            line += $" ({input.Placeholder})";
                        return new List<string> { line + State(element, input.IsReadOnly) };
                    }
                case Xamarin.Forms.Button button:
                    return Tappable(element, button.Text ?? CommandName(element, button.Command));
                case ImageButton imageButton:
                    return Tappable(element, imageButton.Source is FileImageSource source && !string.IsNullOrEmpty(source.File) ? $"(image {source.File})" : CommandName(element, imageButton.Command));
                case IPress.Controls.CheckBox checkBox:
                    {
                        var n = Add("check", checkBox.Text ?? "", element);
                        return new List<string> { $"[{n}] [{(checkBox.Checked ? "x" : " ")}] {checkBox.Text}" + State(element, false) };
                    }
                case TouchableContentView tile:
                    {
                        var text = string.Join(" ", LabelsIn(tile.Content));
                        if (text.Length == 0)
                            text = string.Join(" ", Descendants(tile).OfType<Image>().Where(i => i.IsVisible).SelectMany(i => Render(i)));
                        return Tappable(element, text.Length > 0 ? text : CommandName(element, tile.Command));
                    }
                case Image image:
                    return image.Source is FileImageSource file && !string.IsNullOrEmpty(file.File)
                        ? new List<string> { $"(image {file.File})" }
                        : new List<string>();
                case ActivityIndicator indicator:
                    if (!indicator.IsRunning)
                        return new List<string>();
                    Busy = true;
                    return new List<string> { "(busy)" };
                case ListView list:
                    return list.LogicalChildren.SelectMany(view => Item(view, Equals(view.BindingContext, list.SelectedItem) ? "*" : "-")).ToList();
                case RepeaterView repeater:
                    return repeater.LogicalChildren.SelectMany(view => IsTappable(view) ? Render(view) : Item(view, "-")).ToList();
                default:
                    return Container(element);
            }
        }

        List<string> Container(Element element)
        {
            IEnumerable<Element> children = element.LogicalChildren;
            // Grid children are ordered by row only, and within a row they keep their order among
            // LogicalChildren and are joined with " | ", so Grid.Column, spans and sizes are
            // ignored here, unlike Xamarin.Forms, which places each child by its row and column.
            if (element is Grid)
                children = children.OrderBy(c => Grid.GetRow(c)).ToList();
            var lines = new List<string>();
            var row = new List<string>();
            int? rowNumber = null;
            void Flush()
            {
                if (row.Count > 0)
                    lines.Add(string.Join(" | ", row));
                row.Clear();
            }
            foreach (var child in children)
            {
                int count = Items.Count;
                var chunk = Render(child);
                int? childRow = element is Grid ? Grid.GetRow(child) : (element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal ? 0 : (int?)null);
                if (childRow != rowNumber)
                    Flush();
                rowNumber = childRow;
                if (childRow != null && chunk.Count == 1 && Items.Count == count)
                {
                    row.Add(chunk[0].Trim());
                    continue;
                }
                Flush();
                lines.AddRange(chunk);
            }
            Flush();
            if (IsAppView(element) && lines.Count > 0)
                return new[] { element.GetType().Name + ":" }.Concat(lines.Select(l => "  " + l)).ToList();
            return lines;
        }

        List<string> Tappable(Element element, string text)
        {
            var n = Add("tap", text ?? "", element);
            return new List<string> { $"[{n}] {text}" + State(element, false) };
        }

        IEnumerable<string> Item(Element view, string mark)
        {
            if (view is VisualElement visual && !visual.IsVisible)
                return Enumerable.Empty<string>();
            var text = string.Join(" ", LabelsIn(view));
            var n = Add("item", text, view);
            return new[] { $"[{n}] {mark} {text}" };
        }

        int Add(string kind, string text, Element element)
        {
            var item = new ScreenItem(Items.Count + 1, kind, text, element);
            Items.Add(item);
            return item.Number;
        }

        static string State(Element element, bool readOnly)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is VisualElement visual && !visual.IsEnabled)
                    return " (disabled)";
            return readOnly ? " (read-only)" : "";
        }

        static List<string> Lines(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return new List<string>();
            return text.Replace("\r", "").Split('\n').Where(l => l.Trim().Length > 0).Select(l => l.Trim()).ToList();
        }

        static string LabelText(Label label)
        {
            var text = label.Text ?? label.FormattedText?.ToString();
            if (text == null || label.TextType != TextType.Html)
                return text;
            // HTML labels become plain text here: br and closing p, div, li and heading tags turn
            // into line breaks, every other tag is dropped and entities are decoded, unlike
            // Xamarin.Forms on Android, which renders the HTML's formatting.
            text = Regex.Replace(text, @"<\s*(br|/p|/div|/li|/h\d)\s*/?>", "\n", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
        }

        static IEnumerable<Element> Descendants(Element element) =>
            element.LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        /// <summary>The visible labels' texts inside the element.</summary>
        internal static IEnumerable<string> LabelsIn(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is Label label)
            {
                var text = LabelText(label);
                if (!string.IsNullOrWhiteSpace(text))
                    yield return string.Join(" ", Lines(text));
                yield break;
            }
            foreach (var child in element.LogicalChildren)
                foreach (var text in LabelsIn(child))
                    yield return text;
        }

        internal static bool IsTappable(Element element) =>
            element is ButtonElement || element is TouchableContentView || element is IPress.Controls.CheckBox;

        /// <summary>The name of the command property (of the binding context here or up the tree) that holds the command.</summary>
        static string CommandName(Element element, ICommand command)
        {
            if (command == null)
                return null;
            for (var e = element; e != null; e = e.Parent)
            {
                var context = e.BindingContext;
                if (context == null)
                    continue;
                foreach (var property in context.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!typeof(ICommand).IsAssignableFrom(property.PropertyType) || property.GetIndexParameters().Length > 0)
                        continue;
                    try
                    {
                        if (ReferenceEquals(property.GetValue(context), command))
                            return property.Name;
                    }
                    catch (TargetInvocationException)
                    {
                    }
                }
            }
            return command.GetType().Name;
        }

        /// <summary>A view or page of the app itself (not a Xamarin.Forms layout): shown with its name.</summary>
        static bool IsAppView(Element element) =>
            (element is ContentView || element is Page) && element.GetType().Assembly != typeof(Element).Assembly;
    }
}
