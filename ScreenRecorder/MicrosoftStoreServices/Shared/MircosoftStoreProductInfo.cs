/*
 * A plain data shape for one Microsoft Store product, with no behaviour of its own. Nested classes
 * follow the record's nesting: the product has per-language texts and images, market data with
 * related products, and SKU availabilities. Each SKU in turn holds its own localized texts, flags,
 * recurrence terms and availabilities with prices. Members typed object take whatever value is
 * assigned to them, including null.
 */
using System;

namespace MicrosoftStoreServices.Shared
{
    /// <summary>
    /// The root record is one product identified by ProductId and ProductKind, with arrays for
    /// per-language text, market data and SKU availabilities.
    /// </summary>
    public class MircosoftStoreProductInfo
    {
        public Localizedproperty[] LocalizedProperties { get; set; }
        public Marketproperty[] MarketProperties { get; set; }
        public string ProductId { get; set; }
        /// <summary>
        /// This is a single object, unlike the other collection members, which are arrays.
        /// </summary>
        public Property Properties { get; set; }
        public string ProductKind { get; set; }
        public Displayskuavailability[] DisplaySkuAvailabilities { get; set; }

        public class Property
        {
            public object PackageFamilyName { get; set; }
            public string InAppOfferToken { get; set; }
        }

        /// <summary>
        /// This holds the text for one language, named by Language, and the product carries one
        /// element per language.
        /// </summary>
        public class Localizedproperty
        {
            public string DeveloperName { get; set; }
            public string PublisherName { get; set; }
            public object PublisherWebsiteUri { get; set; }
            public object SupportUri { get; set; }
            public Eligibilityproperties EligibilityProperties { get; set; }
            public Image[] Images { get; set; }
            public object[] Videos { get; set; }
            public string ProductDescription { get; set; }
            public string ProductTitle { get; set; }
            public object[] SearchTitles { get; set; }
            public string Language { get; set; }
        }

        public class Eligibilityproperties
        {
            /// <summary>
            /// Each remediation pairs an id with a description.
            /// </summary>
            public Remediation[] Remediations { get; set; }
            public object[] Affirmations { get; set; }
        }

        public class Remediation
        {
            public string RemediationId { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// This describes one picture by its Uri, its pixel Width and Height and an ImagePurpose
        /// string.
        /// </summary>
        public class Image
        {
            public object BackgroundColor { get; set; }
            public object Caption { get; set; }
            public object ForegroundColor { get; set; }
            public int Height { get; set; }
            public string ImagePurpose { get; set; }
            public string Uri { get; set; }
            public int Width { get; set; }
        }

        public class Marketproperty
        {
            public Relatedproduct[] RelatedProducts { get; set; }
        }

        /// <summary>
        /// This links to another product by id, and RelationshipType is kept as free text.
        /// </summary>
        public class Relatedproduct
        {
            public string RelatedProductId { get; set; }
            public string RelationshipType { get; set; }
        }

        /// <summary>
        /// This pairs one Sku with the Availabilities under which it can be acquired.
        /// </summary>
        public class Displayskuavailability
        {
            public Sku Sku { get; set; }
            public Availability[] Availabilities { get; set; }
        }

        public class Sku
        {
            /// <summary>
            /// This uses Localizedproperty1, a separate type from the product-level
            /// Localizedproperty, which holds the SKU title, description, button text and legal
            /// text.
            /// </summary>
            public Localizedproperty1[] LocalizedProperties { get; set; }
            public Properties1 Properties { get; set; }
            public string SkuId { get; set; }
            public Recurrencepolicy RecurrencePolicy { get; set; }
        }

        public class Properties1
        {
            public string CustomDeveloperData { get; set; }
            public object FulfillmentType { get; set; }
            public object BundledSkus { get; set; }
            public bool IsRepurchasable { get; set; }
            /// <summary>
            /// Here the rank is an int, while Localizedproperty1.SkuDisplayRank is an object array,
            /// so the two share a name but not a type.
            /// </summary>
            public int SkuDisplayRank { get; set; }
            public bool IsTrial { get; set; }
        }

        /// <summary>
        /// Subscription terms are given by the IsRecurring and HasTrial flags plus two durations,
        /// each counted as Units of a UnitType string.
        /// </summary>
        public class Recurrencepolicy
        {
            public bool IsRecurring { get; set; }
            public bool HasTrial { get; set; }
            public Initialduration InitialDuration { get; set; }
            public Duration Duration { get; set; }
        }

        /// <summary>
        /// This has the same members as Duration but is a separate type, so the two cannot be
        /// assigned to each other.
        /// </summary>
        public class Initialduration
        {
            public int Units { get; set; }
            public string UnitType { get; set; }
        }

        public class Duration
        {
            public int Units { get; set; }
            public string UnitType { get; set; }
        }

        public class Localizedproperty1
        {
            public string SkuDescription { get; set; }
            public string SkuTitle { get; set; }
            public string SkuButtonTitle { get; set; }
            public object[] SkuDisplayRank { get; set; }
            public Legaltext LegalText { get; set; }
            public string Language { get; set; }
        }

        public class Legaltext
        {
            public string Copyright { get; set; }
            public string CopyrightUri { get; set; }
            public string PrivacyPolicy { get; set; }
            public string PrivacyPolicyUri { get; set; }
            public string Tou { get; set; }
            public string TouUri { get; set; }
        }

        public class Availability
        {
            public string[] Actions { get; set; }
            public string AvailabilityId { get; set; }
            public Conditions Conditions { get; set; }
            public Ordermanagementdata OrderManagementData { get; set; }
            public int DisplayRank { get; set; }
            public bool RemediationRequired { get; set; }
        }

        public class Conditions
        {
            /// <summary>
            /// DateTime is not nullable, so an end date that is never set stays at
            /// DateTime.MinValue.
            /// </summary>
            public DateTime EndDate { get; set; }
        }

        public class Ordermanagementdata
        {
            public Price Price { get; set; }
        }

        /// <summary>
        /// The three amounts are doubles that share the one CurrencyCode in this class.
        /// </summary>
        public class Price
        {
            public string CurrencyCode { get; set; }
            public double ListPrice { get; set; }
            public double MSRP { get; set; }
            public double RecurrencePrice { get; set; }
        }

    }
}
