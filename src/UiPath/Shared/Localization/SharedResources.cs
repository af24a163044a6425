/*
 * Exposes the generated resource strings to the shared localization namespace by inheriting them.
 */
using TALDAVIO.NavApi.Activities.Properties;

namespace UiPath.Shared.Localization
{
    internal class SharedResources : Resources
    {

    }
}
