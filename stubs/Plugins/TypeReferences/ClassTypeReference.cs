// Stand-in for the TypeReferences plug-in's serializable type field (its attributes are in the
// first commit, under 002_Cars/src/TypeReferences).
using System;

namespace TypeReferences
{
	/// <summary>A type picked in the inspector, kept as its assembly-qualified name.</summary>
	[Serializable]
	public sealed class ClassTypeReference
	{
		private string _classRef;

		public ClassTypeReference()
		{
		}

		public ClassTypeReference(Type type)
		{
			Type = type;
		}

		public Type Type
		{
			get { return string.IsNullOrEmpty(_classRef) ? null : Type.GetType(_classRef); }
			set { _classRef = value == null ? string.Empty : value.AssemblyQualifiedName; }
		}

		public static implicit operator ClassTypeReference(Type type)
		{
			return new ClassTypeReference(type);
		}

		public static implicit operator Type(ClassTypeReference typeReference)
		{
			return typeReference.Type;
		}
	}
}
