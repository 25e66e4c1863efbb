/*
 * Builds a window around a BSXbrowserCtrl and loads the BSX path given as the first argument, if
 * there is one. The window title then follows the control's change event, showing the file name
 * with the anim and frame it reports.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace BSXAnimBrowser
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form();
            BSXbrowserCtrl browser = new BSXbrowserCtrl(); //docks itself
            form.Controls.Add(browser);

            string fileName = "";
            if (args.Length > 0)
            {
                // Only the name part of the path goes into the title; the full path is what gets
                // loaded.
                fileName = Path.GetFileName(args[0]);
                browser.LoadBSX(args[0]);
            }
            form.Text = fileName;

            //show the selection beside the file name (-1 = none)
            browser.MyAnimChangedDelegate += (sender, e) =>
            {
                BSXbrowserCtrl.EventArgsBSX sel = (BSXbrowserCtrl.EventArgsBSX)e;
                form.Text = fileName + " - anim " + sel.selectedAnim + ", frame " + sel.selectedFrame;
            };

            Application.Run(form);
        }
    }
}
