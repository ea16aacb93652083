/*
 * Field attribute that accepts a type only if it passes the base constraint and InterfaceType is
 * among all the interfaces it implements, including inherited ones.
 */
namespace TypeReferences {
    using System;
    using UnityEngine;

    /// <summary>
    /// Restricts selectable types to classes implementing some interface.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
    public sealed class ClassImplementsAttribute : ClassTypeConstraintAttribute
    {

        public ClassImplementsAttribute()
        {
        }

        public ClassImplementsAttribute( Type interfaceType )
        {
            this.InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; private set; }

        public override bool IsConstraintSatisfied( Type type ) {
            if ( base.IsConstraintSatisfied( type ) ) {
                foreach ( var i in type.GetInterfaces() ) {
                    // Matching is by exact type equality, so an open generic InterfaceType such as
                    // IList<> does not accept a type that implements IList<int>.
                    if ( i == this.InterfaceType ) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
