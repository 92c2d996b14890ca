/*
 * Keeps the edit history as a list of temp-file steps with a current index, and step 0 is the node
 * given to the constructor. InsertTempImagePathNode cuts off any redo steps before it appends.
 * Previous, Next and Resume all go through MoveTo, which reloads the step's bitmap and moves the
 * index only when loading succeeds. ClearAllData deletes every step's file and leaves the index at
 * -1 until a step is inserted again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 编辑历史：每一步编辑后保存的临时文件，第 0 步是原图的拷贝。
    /// 撤销、重做、恢复原图时从该步的文件重新载入位图。
    /// </summary>
    public class EditImgManager
    {
        /// <summary>
        /// 各步的临时文件与缩放倍数
        /// </summary>
        private List<EditImageStruct> m_EditImageList = new List<EditImageStruct>();

        /// <summary>
        /// 当前显示的步骤
        /// </summary>
        private int m_nCurrentIndex;

        public EditImgManager(EditImageStruct first)
        {
            m_EditImageList.Add(first);
            m_nCurrentIndex = 0;
        }

        /// <summary>
        /// 加入新的一步；当前步骤之后的（可重做的）步骤被丢弃
        /// </summary>
        public void InsertTempImagePathNode(EditImageStruct node)
        {
            // Example: with steps 0..3 and the index at 1, the files of steps 2 and 3 are deleted,
            // both entries are removed, the node is added as step 2 and the index is set to 2.
            // After ClearAllData, nNext is 0 and the node becomes step 0.
            int nNext = m_nCurrentIndex + 1;
            for (int i = nNext; i < m_EditImageList.Count; i++)
            {
                DeleteTempFile(m_EditImageList[i].m_sPath);
            }
            m_EditImageList.RemoveRange(nNext, m_EditImageList.Count - nNext);
            m_EditImageList.Add(node);
            m_nCurrentIndex = m_EditImageList.Count - 1;
        }

        /// <summary>
        /// 撤销：回到上一步，返回该步的位图；已是第一步或载入失败时返回 null
        /// </summary>
        public Bitmap Previous(out EditImageStruct editImageStruct)
        {
            return MoveTo(m_nCurrentIndex - 1, out editImageStruct);
        }

        /// <summary>
        /// 重做：前进到下一步，返回该步的位图；已是最后一步或载入失败时返回 null
        /// </summary>
        public Bitmap Next(out EditImageStruct editImageStruct)
        {
            return MoveTo(m_nCurrentIndex + 1, out editImageStruct);
        }

        /// <summary>
        /// 恢复原图：回到第 0 步，之后的步骤保留以便重做
        /// </summary>
        public Bitmap Resume(out EditImageStruct editImageStruct)
        {
            return MoveTo(0, out editImageStruct);
        }

        public bool IsFirstImage()
        {
            return m_nCurrentIndex == 0;
        }

        public bool IsLastImage()
        {
            return m_nCurrentIndex == m_EditImageList.Count - 1;
        }

        /// <summary>
        /// 记下当前步骤的缩放倍数，撤销或重做回到这一步时按它显示
        /// </summary>
        public void SetCurrentScale(double dScale)
        {
            // The entry is copied out, changed and written back, so the change reaches the list
            // even when the element type is a value type.
            EditImageStruct current = m_EditImageList[m_nCurrentIndex];
            current.m_dCurrentScale = dScale;
            m_EditImageList[m_nCurrentIndex] = current;
        }

        /// <summary>
        /// 清空历史并删除各步的临时文件
        /// </summary>
        public void ClearAllData()
        {
            foreach (EditImageStruct node in m_EditImageList)
            {
                DeleteTempFile(node.m_sPath);
            }
            m_EditImageList.Clear();
            m_nCurrentIndex = -1;
        }

        /// <summary>
        /// 不锁定文件地载入位图（文件内容先读入内存），保留原有像素格式
        /// </summary>
        internal static Bitmap LoadBitmap(string sPath)
        {
            // Reading all bytes first leaves the file unlocked, so it can be deleted or
            // overwritten. The stream is not closed because a Bitmap built from a stream needs
            // that stream for as long as the bitmap lives.
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(sPath));
            return new Bitmap(stream);
        }

        private Bitmap MoveTo(int nIndex, out EditImageStruct editImageStruct)
        {
            editImageStruct = new EditImageStruct();
            // An index out of range yields null and a default struct: this happens on the first or
            // last step, or after ClearAllData. The index changes only after a successful load, so
            // a failed undo or redo leaves the history where it was.
            if (nIndex < 0 || nIndex >= m_EditImageList.Count)
            {
                return null;
            }
            Bitmap bitmap;
            try
            {
                bitmap = LoadBitmap(m_EditImageList[nIndex].m_sPath);
            }
            catch (Exception)
            {
                return null;
            }
            m_nCurrentIndex = nIndex;
            editImageStruct = m_EditImageList[nIndex];
            return bitmap;
        }

        private static void DeleteTempFile(string sPath)
        {
            try
            {
                if (sPath != null && File.Exists(sPath))
                {
                    File.Delete(sPath);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
