namespace TypeReferences {
	using System;
	using UnityEngine;

    /// <summary>
    /// Restricts selectable class types to some constraint.
    /// </summary>
    public abstract class ClassTypeConstraintAttribute : PropertyAttribute
    {

        private ClassGrouping _grouping = ClassGrouping.ByNamespaceFlat;
        /// <summary>
        /// What settings should be used when displaying the list of selectable types. 
        /// </summary>
        public ClassGrouping Grouping
        {
            get { return _grouping; }
            set { _grouping = value; }
        }

        /// <summary>
        /// Check to display also abstract classes.
        /// </summary>
        private bool _allowAbstract;
        public bool AllowAbstract
        {
            get { return _allowAbstract; }
            set { _allowAbstract = value; }
        }

        /// <summary>
        /// Abstract types pass only when AllowAbstract is set. With WithEventsByNameSpace grouping,
        /// a type must also expose at least one event, public or not, instance or static.
        /// </summary>
        public virtual bool IsConstraintSatisfied( Type type ) {
            if ( Grouping == ClassGrouping.WithEventsByNameSpace ) {
                var events = type.GetEvents( System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Static |
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic );
                return ( AllowAbstract || ( type.IsAbstract == false ) ) && ( events.Length > 0 );
            }
            return ( AllowAbstract || ( type.IsAbstract == false ) );
        }

	}
}
