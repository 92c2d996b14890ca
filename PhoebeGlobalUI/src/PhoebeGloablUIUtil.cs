using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 界面辅助方法
    /// </summary>
    public static class PhoebeGloablUIUtil
    {
        /// <summary>
        /// 向上查找第一个类型为 T 的父元素; null when there is none.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParentObject(child);
            while (parent != null)
            {
                T found = parent as T;
                if (found != null)
                {
                    return found;
                }
                parent = GetParentObject(parent);
            }
            return null;
        }

        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }
            DependencyObject parent = null;
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(child);
            }
            return parent ?? LogicalTreeHelper.GetParent(child);
        }

        /// <summary>
        /// 模拟触发事件: raises the named event on the target as the user would. The target's own
        /// On[eventName] method runs when it has one (for a button "Click" this toggles a radio
        /// button and raises Click); otherwise the routed event [eventName]Event is raised.
        /// </summary>
        public static void HackCallEvent(object target, string sEventName, EventArgs args)
        {
            if (target == null || string.IsNullOrEmpty(sEventName))
            {
                return;
            }
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo onMethod = target.GetType().GetMethod("On" + sEventName, flags, null, Type.EmptyTypes, null);
            if (onMethod != null)
            {
                onMethod.Invoke(target, null);
                return;
            }
            UIElement element = target as UIElement;
            FieldInfo eventField = target.GetType().GetField(sEventName + "Event", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            if (element != null && eventField != null && eventField.GetValue(null) is RoutedEvent)
            {
                element.RaiseEvent(new RoutedEventArgs((RoutedEvent)eventField.GetValue(null), target));
            }
        }
    }
}
