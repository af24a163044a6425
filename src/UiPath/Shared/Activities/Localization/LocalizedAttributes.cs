/*
 * Three designer attributes keep the resource key passed to their constructor in the base
 * attribute and look it up in SharedResources at the time the designer reads the text, using
 * SharedResources.Culture.
 */
using System.ComponentModel;
using UiPath.Shared.Localization;

namespace UiPath.Shared.Activities.Localization
{
    /// <summary>
    /// Designer attributes that take a resource key and give the package resource string of that key.
    /// </summary>
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName) : base(displayName)
        {
        }

        /// <summary>
        /// ResourceManager.GetString gives null for a key with no resource, so the display name is
        /// then null rather than the key.
        /// </summary>
        public override string DisplayName => SharedResources.ResourceManager.GetString(DisplayNameValue, SharedResources.Culture);
    }

    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string description) : base(description)
        {
        }

        public override string Description => SharedResources.ResourceManager.GetString(DescriptionValue, SharedResources.Culture);
    }

    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category) : base(category)
        {
        }

        /// <summary>
        /// CategoryAttribute calls this on the first read of Category and keeps the key itself when
        /// the lookup gives null.
        /// </summary>
        protected override string GetLocalizedString(string value) => SharedResources.ResourceManager.GetString(value, SharedResources.Culture);
    }
}
