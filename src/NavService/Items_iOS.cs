// SOAP client of the NAV page web service Items_iOS, in the form of a generated proxy.
namespace NavService.ItemsIOS_CodeUnit {
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [WebServiceBinding(Name="Items_iOS_Binding", Namespace="urn:microsoft-dynamics-schemas/page/items_ios")]
    public partial class Items_iOS_Service : SoapHttpClientProtocol {
        
        /// <summary>
        /// Sends the filters, each as its own filter element, with the bookmark key and set size,
        /// and returns the items read from the ReadMultiple_Result element.
        /// </summary>
        [SoapDocumentMethod("urn:microsoft-dynamics-schemas/page/items_ios:ReadMultiple", RequestNamespace="urn:microsoft-dynamics-schemas/page/items_ios", ResponseElementName="ReadMultiple_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/items_ios", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArray("ReadMultiple_Result")]
        [return: XmlArrayItem(IsNullable=false)]
        public Items_iOS[] ReadMultiple([XmlElement("filter")] Items_iOS_Filter[] filter, string bookmarkKey, int setSize) {
            object[] results = this.Invoke("ReadMultiple", new object[] {
                        filter,
                        bookmarkKey,
                        setSize});
            // Invoke gives the deserialized return value as the first entry of its results.
            return ((Items_iOS[])(results[0]));
        }
    }
    
    [XmlType(Namespace="urn:microsoft-dynamics-schemas/page/items_ios")]
    public partial class Items_iOS {
        
        public string Key { get; set; }
        
        public string No { get; set; }
        
        public string Description { get; set; }
        
        public decimal Unit_Price { get; set; }
        
        /// <summary>
        /// XmlSerializer sets this to true when a response has a Unit_Price element, so false means
        /// the price was absent, not zero.
        /// </summary>
        [XmlIgnore]
        public bool Unit_PriceSpecified { get; set; }
    }
    
    [XmlType(Namespace="urn:microsoft-dynamics-schemas/page/items_ios")]
    public partial class Items_iOS_Filter {
        
        /// <summary>
        /// XmlSerializer sends the field as the enum member's name, such as Unit_Price.
        /// </summary>
        public Items_iOS_Fields Field { get; set; }
        
        public string Criteria { get; set; }
    }
    
    [XmlType(Namespace="urn:microsoft-dynamics-schemas/page/items_ios")]
    public enum Items_iOS_Fields {
        No,
        Description,
        Unit_Price,
    }
}
