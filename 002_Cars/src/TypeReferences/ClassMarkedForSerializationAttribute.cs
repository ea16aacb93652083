namespace TypeReferences {
	using System;
	using UnityEngine;

    /// <summary>
    /// Restricts selectable class types to those allowed when the given class is marked as binary serializable.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
    public sealed class ClassMarkedForSerializationAttribute : ClassTypeConstraintAttribute {

        private bool _restrictToTypesInScene;

        public ClassMarkedForSerializationAttribute(Type classType, bool onlyTypesInScene = false ) {
            BaseType = classType;
            _restrictToTypesInScene = onlyTypesInScene;
        }

        public Type BaseType { get; private set; }

        /// <summary>
        /// The attribute is looked up on BaseType, inherited ones included. The candidate type
        /// itself is checked only against the base abstract rule.
        /// </summary>
        public override bool IsConstraintSatisfied( Type type ) {
            bool check = base.IsConstraintSatisfied( type ) && BaseType.GetCustomAttributes( typeof( WelvaFen.SytavanBinarySerializableAttribute ), true ).Length > 0;
            return check;
        }
    }
}
