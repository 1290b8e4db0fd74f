using System;

namespace QuataVik.FlexibleTreeView.DataBinding
{
    /// <summary>
    /// Provides details about the object being formatted.
    /// </summary>
    public class MemberMetadata
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberMetadata"/> class 
        /// </summary>
        /// <param name="instance">The object being formatted.</param>
        /// <param name="memberName">The name of the member being formatted.</param>
        /// <param name="memberType">The type of the member being formatted</param>
        public MemberMetadata(object instance, string memberName, Type memberType)
        {
            // Arguments are stored as given, with no null checks, so a null instance, name or type
            // passes through unchanged.
            Instance = instance;
            MemberName = memberName;
            MemberType = memberType;
        }

        /// <summary>
        /// Gets the object being formatted.
        /// </summary>
        public object Instance
        {
            get;
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
            private set;
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        }
        /// <summary>
        /// Gets the name of the member being formatted.
        /// </summary>
        public string MemberName
        {
            get;
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
            private set;
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        }

        /// <summary>
        /// Gets the type of the member being formatted. 
        /// </summary>
        public Type MemberType
        {
            get;
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
            private set;
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        }
    }
}
