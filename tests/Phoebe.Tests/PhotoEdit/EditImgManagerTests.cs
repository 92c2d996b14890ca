/*
 * Checks the undo and redo history of EditImgManager. Small bitmaps that differ only in width are
 * written to a new temp directory and pushed as history steps. The test then walks the history
 * with Previous, Next and Resume and identifies each returned bitmap by its width. A new edit
 * after an undo must discard the redo step and its file, and ClearAllData must leave the directory
 * empty.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Com.Zenvalor.Phoebe;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Xunit;

namespace Phoebe.Tests
{
    public class EditImgManagerTests
    {
        // Saves a step's bitmap as PhotoEditShowAreaControl does (a temp file per edit); the width tells the steps apart.
        private static EditImageStruct SaveStep(string sDir, int nWidth, double dScale)
        {
            EditImageStruct node = new EditImageStruct();
            // A GUID file name gives every step its own file, so File.Exists can check that one
            // discarded step was deleted without touching the others.
            node.m_sPath = Path.Combine(sDir, Guid.NewGuid() + ".jpg");
            node.m_dCurrentScale = dScale;
            using (Bitmap bitmap = new Bitmap(nWidth, 8))
            {
                bitmap.Save(node.m_sPath, ImageFormat.Png);
            }
            return node;
        }

        /// <summary>
        /// Fails the test when a navigation call returns null, and disposes the bitmap the manager
        /// handed back once its width has been read.
        /// </summary>
        private static int Width(Bitmap bitmap)
        {
            Assert.NotNull(bitmap);
            using (bitmap)
            {
                return bitmap.Width;
            }
        }

        [Fact]
        public void UndoRedoNewEditAndBackToOriginal()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "EditImgManagerTests" + Guid.NewGuid());
            Directory.CreateDirectory(sDir);
            try
            {
                EditImageStruct s;
                // The constructor's node (width 10) is the original; with only one node it counts
                // as both first and last.
                EditImgManager manager = new EditImgManager(SaveStep(sDir, 10, 25));
                Assert.True(manager.IsFirstImage());
                Assert.True(manager.IsLastImage());

                manager.InsertTempImagePathNode(SaveStep(sDir, 11, 25));
                manager.InsertTempImagePathNode(SaveStep(sDir, 12, 25));
                // Scale 50 is set while the width-12 step is current, and s reads it back when
                // Previous returns to that step.
                manager.SetCurrentScale(50);
                // Kept so its file can be checked after a new edit discards it.
                EditImageStruct dropped = SaveStep(sDir, 13, 25);
                manager.InsertTempImagePathNode(dropped);

                // The history is now 10, 11, 12, 13 with 13 current; Previous moves to 12 and then
                // 11, and Next goes back to 12, leaving 13 as a redo step.
                Assert.Equal(12, Width(manager.Previous(out s)));
                Assert.Equal(50, s.m_dCurrentScale);
                Assert.Equal(11, Width(manager.Previous(out s)));
                Assert.Equal(12, Width(manager.Next(out s)));
                Assert.False(manager.IsLastImage());

                // A new edit drops the redo step and its file.
                manager.InsertTempImagePathNode(SaveStep(sDir, 14, 25));
                // The history is now 10, 11, 12, 14.
                Assert.True(manager.IsLastImage());
                Assert.Null(manager.Next(out s));
                Assert.False(File.Exists(dropped.m_sPath));
                Assert.Equal(12, Width(manager.Previous(out s)));

                // Resume goes back to the original from any step; from there Previous returns null
                // and Next goes to 11.
                Assert.Equal(10, Width(manager.Resume(out s)));
                Assert.True(manager.IsFirstImage());
                Assert.Null(manager.Previous(out s));
                Assert.Equal(11, Width(manager.Next(out s)));

                // The original's file must be deleted too, since the directory has to end up
                // empty.
                manager.ClearAllData();
                Assert.Empty(Directory.GetFiles(sDir));
            }
            finally
            {
                // The recursive delete also removes step files left behind when an assertion
                // fails.
                Directory.Delete(sDir, true);
            }
        }
    }
}
