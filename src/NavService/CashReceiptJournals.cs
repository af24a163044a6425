// SOAP client of the NAV page web service CashReceiptJournals, in the form of a generated proxy.
namespace NavService.CashReceiptJournals {
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [WebServiceBinding(Name="CashReceiptJournals_Binding", Namespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals")]
    public partial class CashReceiptJournals_Service : SoapHttpClientProtocol {
        
        /// <summary>
        /// Sends the batch name, each filter as its own filter element, the bookmark key and the
        /// set size, and returns the array read from the ReadMultiple_Result element.
        /// </summary>
        [SoapDocumentMethod("urn:microsoft-dynamics-schemas/page/cashreceiptjournals:ReadMultiple", RequestNamespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals", ResponseElementName="ReadMultiple_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArray("ReadMultiple_Result")]
        [return: XmlArrayItem(IsNullable=false)]
        public CashReceiptJournals[] ReadMultiple(string CurrentJournalBatchName, [XmlElement("filter")] CashReceiptJournals_Filter[] filter, string bookmarkKey, int setSize) {
            object[] results = this.Invoke("ReadMultiple", new object[] {
                        CurrentJournalBatchName,
                        filter,
                        bookmarkKey,
                        setSize});
            // Invoke gives the deserialized return value as the first entry of its results.
            return ((CashReceiptJournals[])(results[0]));
        }
        
        /// <summary>
        /// The list is passed by ref: the lines sent are replaced by the array the service sends
        /// back, so afterwards the caller's variable holds the returned objects, not the ones it
        /// passed in.
        /// </summary>
        [SoapDocumentMethod("urn:microsoft-dynamics-schemas/page/cashreceiptjournals:CreateMultiple", RequestNamespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals", ResponseElementName="CreateMultiple_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void CreateMultiple(string CurrentJournalBatchName, [XmlArrayItem(IsNullable=false)] ref CashReceiptJournals[] CashReceiptJournals_List) {
            object[] results = this.Invoke("CreateMultiple", new object[] {
                        CurrentJournalBatchName,
                        CashReceiptJournals_List});
            CashReceiptJournals_List = ((CashReceiptJournals[])(results[0]));
        }
        
        /// <summary>
        /// Update uses the same ref pattern, so after the call the caller holds the line as the
        /// service returned it.
        /// </summary>
        [SoapDocumentMethod("urn:microsoft-dynamics-schemas/page/cashreceiptjournals:Update", RequestNamespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals", ResponseElementName="Update_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void Update(string CurrentJournalBatchName, ref CashReceiptJournals CashReceiptJournals) {
            object[] results = this.Invoke("Update", new object[] {
                        CurrentJournalBatchName,
                        CashReceiptJournals});
            CashReceiptJournals = ((CashReceiptJournals)(results[0]));
        }
    }
    
    [XmlType(Namespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals")]
    public partial class CashReceiptJournals {
        
        public string Key { get; set; }
        
        public int Line_No { get; set; }
        
        /// <summary>
        /// XmlSerializer writes Line_No only while this is true and sets it to true when a response
        /// carries the element.
        /// </summary>
        [XmlIgnore]
        public bool Line_NoSpecified { get; set; }
        
        /// <summary>
        /// The date data type makes XmlSerializer write only the date part, as yyyy-MM-dd, so the
        /// time of day is lost.
        /// </summary>
        [XmlElement(DataType="date")]
        public System.DateTime Posting_Date { get; set; }
        
        /// <summary>
        /// Must be set to true with Posting_Date, as the example's submit command does, or the date
        /// is not sent.
        /// </summary>
        [XmlIgnore]
        public bool Posting_DateSpecified { get; set; }
        
        public string Document_No { get; set; }
        
        public string Account_No { get; set; }
        
        public string Description { get; set; }
        
        public decimal Amount { get; set; }
        
        /// <summary>
        /// While false, Amount is left out of the request, so an amount of 0 is not the same as an
        /// amount that was never set.
        /// </summary>
        [XmlIgnore]
        public bool AmountSpecified { get; set; }
        
        public string Applies_to_ID { get; set; }
    }
    
    [XmlType(Namespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals")]
    public partial class CashReceiptJournals_Filter {
        
        public CashReceiptJournals_Fields Field { get; set; }
        
        public string Criteria { get; set; }
    }
    
    /// <summary>
    /// XmlSerializer writes a filter's Field as the member name, for example Posting_Date, so a
    /// member name is what the service receives.
    /// </summary>
    [XmlType(Namespace="urn:microsoft-dynamics-schemas/page/cashreceiptjournals")]
    public enum CashReceiptJournals_Fields {
        Line_No,
        Posting_Date,
        Document_No,
        Account_No,
        Description,
        Amount,
        Applies_to_ID,
    }
}
