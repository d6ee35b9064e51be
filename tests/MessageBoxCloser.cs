using System;
using System.Windows.Forms;
using Xunit;

// The tests share clsCommon.Flash_File_Size and Windows Forms, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HexCodecs.Tests
{
    static class MessageBoxCloser
    {
        /// <summary>
        /// Runs a call that must return false after showing a message box, closes the box from a
        /// timer and returns its caption (null when no box opened).
        /// </summary>
        public static string CaptionOfFailure(Func<bool> call)
        {
            string caption = null;
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    if (Application.OpenForms.Count > 0)
                    {
                        caption = Application.OpenForms[0].Text;
                        Application.OpenForms[0].Close();
                    }
                };
                timer.Start();
                Assert.False(call());
            }
            return caption;
        }
    }
}
