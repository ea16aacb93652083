// Stand-in for the P31RestKit plug-in: its namespace only, which the SDK imports and does not use.
namespace P31RestKit
{
}
