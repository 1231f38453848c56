/*
 * Defines the product entries read from Products.json, their per-language texts and the label set
 * shown on the about page. ProductModel keeps the JSON fields as loaded and exposes DisplayName
 * and Description as values with change notification. ProductService fills those two from
 * MultiLanguageDictionary whenever the language changes. The thumbnail is decoded from base64 text
 * on demand.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;

namespace ScreenRecorder.Classes
{
    /// <summary>
    /// 产品
    /// </summary>
    public class ProductModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        [JsonProperty("FieldName")]
        public string FieldName { get; set; }
        [JsonProperty("ProductHyperLink")]
        public string ProductHyperLink { get; set; }
        [JsonProperty("MultiLanguageDictionary")]
        public Dictionary<string, ProductInformationModel> MultiLanguageDictionary { get; set; }
        [JsonProperty("ThumbBase64")]
        public string ThumbBase64 { get; set; }

        private string _displayName;
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                // Raising the change here lets a bound list item show new text when ProductService
                // rewrites it after a language change.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayName"));
            }
        }

        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
            }
        }

        public BitmapSource ThumbBitmapSource
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ThumbBase64))
                {
                    return null;
                }
                else
                {
                    // A new image is decoded on every read, so each binding read pays for the
                    // decode again. Text that is not valid base64 makes Convert.FromBase64String
                    // throw FormatException.
                    byte[] imageBytes = Convert.FromBase64String(ThumbBase64);
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = new MemoryStream(imageBytes);
                    image.EndInit();
                    return image;
                }
            }
        }
    }

    /// <summary>
    /// One language's name and description, stored in MultiLanguageDictionary under a region code
    /// such as en-US.
    /// </summary>
    public class ProductInformationModel
    {
        [JsonProperty("DisplayName")]
        public string DisplayName { get; set; }
        [JsonProperty("Description")]
        public string Description { get; set; }
    }

    internal class TitleModel
    {
        public string Developer { get; set; }
        public string WebSite { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string PrivacyPolicy { get; set; }
        public string UserAgreement { get; set; }
        public string OurProducts { get; set; }
        /// <summary>
        /// Values are assigned in parameter order, so callers must pass the texts in exactly this
        /// sequence; no argument is checked for null.
        /// </summary>
        public TitleModel(
            string developer
            , string website
            , string email
            , string phone
            , string privacyPolicy
            , string userAgreement
            ,string ourProducts)
        {
            Developer = developer;
            WebSite = website;
            Email = email;
            Phone = phone;
            PrivacyPolicy= privacyPolicy;
            UserAgreement = userAgreement;
            OurProducts = ourProducts;
        }
    }
}
