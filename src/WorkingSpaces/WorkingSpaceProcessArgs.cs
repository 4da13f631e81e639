using System;
using System.Collections.Generic;

namespace QuariNex.Components.Model.WorkingSpaces
{
    public class WorkingSpaceProcessArgs
    {
        /// <summary>
        /// Fortschritt in %
        /// </summary>
        public double Percentage
        {
            get;
            set;            
        }


        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed at construction; the private setter keeps the kind of process from changing while
        /// progress is reported.
        /// </summary>
        public EProcessType Type        
        {
            get;
            private set;
        }

        public EProcessState State
        {
            get;
            set;
        }

        /// <summary>
        /// A public field, not a property, and left null by the constructor; readers must handle a
        /// null sequence.
        /// </summary>
        public IEnumerable<CPI.CpiObject> Objects;

        public enum EProcessType
        {
            Creation,
            Modification,
            Deletion
        }

        public enum EProcessState
        {
            /// <summary>
            /// The process is pending (has not started yet)
            /// </summary>
            Pending,
            /// <summary>
            /// The process is started
            /// </summary>
            Started,            
            /// <summary>
            /// The process is running
            /// </summary>
            InProcess,
            /// <summary>
            /// The process is success
            /// </summary>
            Done,
            /// <summary>
            /// The process is canceled
            /// </summary>
            Interrupted,
            /// <summary>
            /// The process was not successfull
            /// </summary>
            Failed
        }

        /// <summary>
        /// Every new instance starts as Pending at 0 percent, so consumers can treat a fresh
        /// argument as not yet started.
        /// </summary>
        public WorkingSpaceProcessArgs(EProcessType type)
        {
            this.Percentage = 0.0;
            this.Type = type;
            this.State = EProcessState.Pending;
        }
    }
}
