// Stand-in for a commercial grid control library that no registry serves. Models imports the
// namespace below and uses none of its types, so the namespace is all that is declared.
namespace C1.Win.C1FlexGrid
{
}
