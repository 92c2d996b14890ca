/*
 * Event data carrying one PrintTask, given at construction and replaceable later through the
 * read-write Task property.
 */
using System;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class PrintTaskEventArgs : EventArgs
    {
        public PrintTaskEventArgs(PrintTask task)
            : base()
        {
            m_Task = task;
        }

        PrintTask m_Task;
        public PrintTask Task
        {
            get { return m_Task; }
            set { m_Task = value; }
        }
    }
}
