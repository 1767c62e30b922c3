// Stand-in for the Eto platform that Rhino 7 supplies to its plug-ins (no Eto platform is served):
// the dialogs that the project calls work on the host's command line. It is no part of the product.
using System;
using System.Collections.Generic;
using Eto;
using Eto.Forms;

namespace Rhino
{
    public class HostPlatform : Platform
    {
        public HostPlatform()
        {
            Add<Application.IHandler>(() => new ApplicationHandler());
            Add<OpenFileDialog.IHandler>(() => new OpenFileDialogHandler());
            Add<MessageBox.IHandler>(() => new MessageBoxHandler());
        }

        public override string ID => "RhinoHost";
    }

    /// <summary>Stands behind Application.Instance; the project calls none of its members.</summary>
    public class ApplicationHandler : WidgetHandler<Application>, Application.IHandler
    {
        public bool QuitIsSupported => throw new NotSupportedException();
        public Keys CommonModifier => throw new NotSupportedException();
        public Keys AlternateModifier => throw new NotSupportedException();
        public string BadgeLabel { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool IsActive => throw new NotSupportedException();
        public Theme Theme { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public void Attach(object context) => throw new NotSupportedException();
        public void OnMainFormChanged() => throw new NotSupportedException();
        public void Invoke(Action action) => throw new NotSupportedException();
        public void AsyncInvoke(Action action) => throw new NotSupportedException();
        public void Run() => throw new NotSupportedException();
        public void RunIteration() => throw new NotSupportedException();
        public void Quit() => throw new NotSupportedException();
        public void Restart() => throw new NotSupportedException();
        public void Open(string url) => throw new NotSupportedException();
    }

    /// <summary>Writes its title and reads the file name from standard input; an empty line is Cancel.</summary>
    public class OpenFileDialogHandler : WidgetHandler<OpenFileDialog>, OpenFileDialog.IHandler
    {
        public string FileName { get; set; }
        public int CurrentFilterIndex { get; set; }
        public bool CheckFileExists { get; set; }
        public string Title { get; set; }
        public Uri Directory { get; set; }
        public bool MultiSelect { get; set; }
        public IEnumerable<string> Filenames => throw new NotSupportedException();

        public void InsertFilter(int index, FileFilter filter) { }
        public void RemoveFilter(int index) => throw new NotSupportedException();
        public void ClearFilters() => throw new NotSupportedException();

        public DialogResult ShowDialog(Window parent)
        {
            RhinoApp.WriteLine(Title + ":");
            FileName = Console.ReadLine();
            return string.IsNullOrEmpty(FileName) ? DialogResult.Cancel : DialogResult.Ok;
        }
    }

    /// <summary>Writes its caption and text, and answers Ok.</summary>
    public class MessageBoxHandler : MessageBox.IHandler
    {
        public string Text { get; set; }
        public string Caption { get; set; }
        public MessageBoxType Type { get; set; }
        public MessageBoxButtons Buttons { get; set; }
        public MessageBoxDefaultButton DefaultButton { get; set; }

        public DialogResult ShowDialog(Control parent)
        {
            RhinoApp.WriteLine(Caption + ": " + Text);
            return DialogResult.Ok;
        }
    }
}
