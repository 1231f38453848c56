/*
 * Supplies the about page: localized labels, fixed contact values and the list of other products,
 * all following the current language. The constructor starts two background tasks without waiting
 * for them. One fills the label table; the other reads Products.json and adds each product to the
 * observable collection on the UI thread. When SettingService changes language, the handler
 * updates _language, re-raises change notifications for each label and rewrites every product's
 * text from its per-language entries, with en-US as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace ScreenRecorder.Classes
{
    public class ProductService : BaseService
    {
        public ObservableCollection<ProductModel> ProductsObservableCollection { get; set; } = new ObservableCollection<ProductModel> ();
        /// <summary>
        /// Returns the label set for _language, or the en-US set when that exact code has no entry;
        /// for pt-BR the English labels are shown.
        /// </summary>
        private TitleModel GetInformationData => _companyInformationDictionary.ContainsKey(_language)? _companyInformationDictionary[_language] : _companyInformationDictionary["en-US"];
        public string Developer => GetInformationData?.Developer; 
        public string Developer_Value => "Example Software Inc.";
        public string WebSite => GetInformationData?.WebSite;
        public string WebSite_Value => "https://www.app-vendor.example/cn";
        public string Email => GetInformationData?.Email;
        public string Email_Value => "windows-support@app-vendor.example";
        public string Phone => GetInformationData?.Phone;
        public string Phone_Value => "+1 555 0100";
        public string AppVersion => "v" + SettingService.Instance.appVersion;

        public string PrivacyPolicy => GetInformationData?.PrivacyPolicy;

        /// <summary>
        /// Only an exact zh-CN picks the Chinese page; every other language, zh-TW included, gets
        /// the English one. UserAgreement_Value follows the same rule.
        /// </summary>
        public string PrivacyPolicy_Value =>
            _language == "zh-CN"? "https://www.app-vendor.example/moreapps/privacy_policy/recordingScreen/policy_cn.html"
                : "https://www.app-vendor.example/moreapps/privacy_policy/recordingScreen/policy_en.html";

        public string UserAgreement => GetInformationData?.UserAgreement;

        public string UserAgreement_Value => 
            _language == "zh-CN"? "https://www.app-vendor.example/protocol/calculator/protocol_cn.html" 
                : "https://www.app-vendor.example/protocol/calculator/protocol_en.html";
        public string OurProducts => GetInformationData?.OurProducts;

        /// <summary>
        /// Read once at field initialization and again in the constructor; after that it changes
        /// only through LanguageChangedEventHandler.
        /// </summary>
        private string _language = SettingService.Instance.Language;
        private Dictionary<string, TitleModel> _companyInformationDictionary = new();

        public ProductService()
        {
            ProductsObservableCollection.CollectionChanged += ProductsObservableCollection_CollectionChanged;
            SettingService.Instance.LanguageChangedHandler += LanguageChangedEventHandler;
            _language = SettingService.Instance.Language;
            // Both init methods are async void and are not awaited, so the constructor returns
            // with labels and products still empty, and they fill in later from thread-pool
            // threads.
            CompanyInformationInitAsync();
            ProductsInitAsync();
        }

        /// <summary>
        /// Fills the label table on a thread-pool thread. TitleModel takes its texts by position,
        /// in the order developer, website, email, phone, privacy policy, user agreement, our
        /// products, so a new language must follow that order.
        /// </summary>
        private async void CompanyInformationInitAsync() {
            await Task.Run(() => {
                _companyInformationDictionary.Add("zh-CN",  new TitleModel("开发者", "产品官网", "邮箱", "电话", "隐私政策", "用户协议", "我们的产品"));
                _companyInformationDictionary.Add("en-US",  new TitleModel("Developer", "Product official website", "Mailbox", "Phone", "Privacy Policy", "User Agreement", "Our products"));
                _companyInformationDictionary.Add("fr-FR",  new TitleModel("Les développeurs", "Site officiel du produit", "Boites aux lettres", "Téléphone", "Politique de confidentialité", "Accord de l'utilisateur", "Nos produits"));
                _companyInformationDictionary.Add("de-DE",  new TitleModel("Entwickler","Produkt offizielle Website","Briefkasten", "Telefon", "Datenschutz-Bestimmungen", "Nutzungsbedingungen", "Unsere Produkte")); 
                _companyInformationDictionary.Add("vi-VN",  new TitleModel("Nhà phát triển", "Trang web chính thức của sản phẩm", "Hộp thư", "Điện thoại", "Chính sách bảo mật", "sự thỏa thuận của người dùng", "Sản phẩm của chúng tôi"));
                _companyInformationDictionary.Add("pt-PT",  new TitleModel("Desenvolvedores", "Site oficial do produto", "Caixa de correio", "telefone", "Política de Privacidade", "Termo de Acordo do Usuário", "Nossos produtos"));
                _companyInformationDictionary.Add("ru-RU",  new TitleModel("Разработчики", "Официальный сайт продукта", "Почтовый ящик", "Телефон", "политика конфиденциальности", "Пользовательское Соглашение", "Наши продукты"));
                _companyInformationDictionary.Add("ja-JP",  new TitleModel("開発者", "製品公式サイト", "メールボックス", "電話", "個人情報保護方針","ユーザー規約" , "当社の製品"));
                _companyInformationDictionary.Add("es-ES",  new TitleModel("Desarrolladores", "Sitio web oficial del producto", "Buzón", "Teléfono", "Política de privacidad", "Acuerdo del Usuario", "Nuestros productos"));
                _companyInformationDictionary.Add("ko-KR",  new TitleModel("개발자", "제품 공식 웹 사이트", "사서함", "전화", "개인 정보 정책", "사용자 동의", "우리의 제품"));
                _companyInformationDictionary.Add("th-TH",  new TitleModel("นักพัฒนา", "เว็บไซต์อย่างเป็นทางการของผลิตภัณฑ์", "ตู้จดหมาย", "โทรศัพท์", "นโยบายความเป็นส่วนตัว", "ข้อตกลงการใช้", "ผลิตภัณฑ์ของเรา"));
            });
        }

        private async void ProductsInitAsync()
        {
            await Task.Run(() =>
            {
                // Products.json must sit in the application base directory. A missing or malformed
                // file throws before the loop starts, so no products are added.
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<IEnumerable<ProductModel>>(File.ReadAllText(System.AppDomain.CurrentDomain.BaseDirectory + "\\Products.json"));
                // The language is read once per load and matched by exact key, so a product
                // without an entry for it shows its en-US text. Every product must therefore
                // carry an en-US entry.
                string region = SettingService.Instance.Language;
                foreach (ProductModel product in result)
                {
                    if (product.MultiLanguageDictionary.ContainsKey(region))
                    {
                        product.DisplayName = product.MultiLanguageDictionary[region].DisplayName;
                        product.Description = product.MultiLanguageDictionary[region].Description;
                    }
                    else
                    {
                        product.DisplayName = product.MultiLanguageDictionary["en-US"].DisplayName;
                        product.Description = product.MultiLanguageDictionary["en-US"].Description;
                    }

                    // Each add goes through the dispatcher because the bound ObservableCollection
                    // must change on the UI thread. Invoke blocks the worker until the add
                    // finishes, which keeps the products in file order.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ProductsObservableCollection.Add(product);
                    });
                }
            });
        }

        private void ProductsObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every added product raises a change for the whole collection property so that
            // bindings on it refresh.
            OnPropertyChanged("ProductsObservableCollection");
        }

        private void LanguageChangedEventHandler(string region)
        {
            // The language is taken only once at least one product has been added; before that the
            // call has no effect, and _language itself stays unchanged.
            if (ProductsObservableCollection.Count > 0)
            {
                _language = region;
                // The labels are computed from _language on each read, so raising these
                // notifications is what refreshes bound text. The other _Value strings do not
                // depend on language and are not raised.
                OnPropertyChanged("Developer");
                OnPropertyChanged("WebSite");
                OnPropertyChanged("Email");
                OnPropertyChanged("Phone");
                OnPropertyChanged("PrivacyPolicy");
                OnPropertyChanged("PrivacyPolicy_Value");
                OnPropertyChanged("UserAgreement");
                OnPropertyChanged("UserAgreement_Value");
                OnPropertyChanged("OurProducts");

                foreach (ProductModel product in ProductsObservableCollection)
                {
                    // Each assignment raises the product's own change event, so list items update
                    // in place and the collection is not rebuilt.
                    if (product.MultiLanguageDictionary.ContainsKey(region))
                    {
                        product.DisplayName = product.MultiLanguageDictionary[region].DisplayName;
                        product.Description = product.MultiLanguageDictionary[region].Description;
                    }
                    else
                    {
                        product.DisplayName = product.MultiLanguageDictionary["en-US"].DisplayName;
                        product.Description = product.MultiLanguageDictionary["en-US"].Description;
                    }
                }
               
            }
        }
    }
}
