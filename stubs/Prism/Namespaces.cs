// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves. The Magento views
// import these two Prism namespaces and call nothing in them: each holds only this placeholder.
namespace Microsoft.Practices.Prism.Logging
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Practices.Prism.Interactivity
{
    internal static class NamespacePlaceholder
    {
    }
}
