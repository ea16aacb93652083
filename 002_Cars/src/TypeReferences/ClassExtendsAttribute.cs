/*
 * Field attribute whose check accepts types assignable to BaseType, optionally only those with a
 * matching component in the active scene.
 */
namespace TypeReferences {
	using System;
	using UnityEngine;
    using UnityEngine.SceneManagement;
    using System.Linq;

	/// <summary>
	/// Restricts selectable class types to sub-classes of a given class and optionally to types already in scene.
	/// </summary>
	[AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
    public sealed class ClassExtendsAttribute : ClassTypeConstraintAttribute
    {

		private bool _restrictToTypesInScene;

        public ClassExtendsAttribute()
        {
        }
        
  		public ClassExtendsAttribute( Type baseType, bool onlyTypesInScene = false )
        {
            BaseType = baseType;
			_restrictToTypesInScene = onlyTypesInScene;
        }

        public Type BaseType { get; private set; }

		public override bool IsConstraintSatisfied( Type type ) {
			if ( _restrictToTypesInScene ) {
				var sceneObjects = SceneManager.GetActiveScene().GetRootGameObjects();
                // The scene check searches every root object and its children; this branch accepts
                // BaseType itself, while the other branch excludes it.
                return ( base.IsConstraintSatisfied( type ) )
                    && ( this.BaseType.IsAssignableFrom( type ) )
                    && (( sceneObjects.Any(f => f.GetComponents(type).Length > 0)) || (sceneObjects.Any(f => f.GetComponentsInChildren(type).Length > 0)));
            } else {
                // IsAssignableFrom is true for BaseType itself, so the inequality limits the
                // result to strict subtypes.
                return ( base.IsConstraintSatisfied( type ) )
                    && ( this.BaseType.IsAssignableFrom( type ) )
                    && ( type != this.BaseType );
            }
        }
    }
}
