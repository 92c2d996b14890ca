/*
 * Loaded handlers for text blocks inside ListView cells that widen a GridView column so the text
 * fits with padding. Each handler finds the owning ListView, reads the text's desired width and
 * only ever grows the column, or sets it when the width is still automatic (NaN); two of them also
 * size the cell's StackPanel to the column.
 */
using System;
using Com.Zenvalor.Phoebe.FileManager;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 采购单增减列宽的加载事件
    /// </summary>
    public partial class PrintDetailListViewLoadeds : ResourceDictionary
    {
        /// <summary>
        /// Column 4 gets the text width plus 20 once at least five columns exist; the parent panel
        /// then follows the column width.
        /// </summary>
        private void DetailInfoTotalCostTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            StackPanel gridPanel = VisualTreeHelper.GetParent(textBlock) as StackPanel;
            Double value = textBlock.DesiredSize.Width;
            ListView listView = PhoebeGloablUIUtil.TryFindParent<ListView>(textBlock);
            GridView gridView = listView.View as GridView;
            GridViewColumnCollection feilds = gridView.Columns;
            if (feilds.Count >= 5)
            {
                if (value + 20 > feilds[4].Width || Double.IsNaN(feilds[4].Width))
                {
                    feilds[4].Width = value + 20;
                }
            }
            if (gridPanel != null && feilds.Count >= 5)
            {
                gridPanel.Width = feilds[4].Width;
            }
        }
        /// <summary>
        /// Column 2 gets the text width plus 25, but only once at least four columns exist; the
        /// panel width is copied from column 2 whenever a panel parent exists.
        /// </summary>
        private void DetailInfoCountTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            StackPanel gridPanel = VisualTreeHelper.GetParent(textBlock) as StackPanel;
            Double value = textBlock.DesiredSize.Width;
            ListView listView = PhoebeGloablUIUtil.TryFindParent<ListView>(textBlock);
            GridView gridView = listView.View as GridView;
            GridViewColumnCollection feilds = gridView.Columns;
            if (feilds.Count >= 4)
            {
                if (value + 25 > feilds[2].Width || Double.IsNaN(feilds[2].Width))
                {
                    feilds[2].Width = value + 25;
                }
            }
            if (gridPanel != null)
            {
                gridPanel.Width = feilds[2].Width;
            }
        }
        /// <summary>
        /// Column 1 gets the text width plus 20 when at least four columns exist; no panel is
        /// resized here.
        /// </summary>
        private void DetailInfoPriceperCount_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            Double value = textBlock.DesiredSize.Width;
            ListView listView = PhoebeGloablUIUtil.TryFindParent<ListView>(textBlock);
            GridView gridView = listView.View as GridView;
            GridViewColumnCollection feilds = gridView.Columns;
            if (feilds.Count >= 4)
            {
                if (value + 20 > feilds[1].Width || Double.IsNaN(feilds[1].Width))
                {
                    feilds[1].Width = value + 20;
                }
            }
        }
    }
}
