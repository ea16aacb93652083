/*
 * Five class grouping modes, by namespace or menu among them; None is the default.
 */
namespace TypeReferences
{
	public enum ClassGrouping
	{
		None,
		ByNamespace,
		ByNamespaceFlat,
		ByAddComponentMenu,
		WithEventsByNameSpace
	}
}
