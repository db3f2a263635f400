/*
 * Plain container of excluded product numbers, product details and telephone entries, without
 * behaviour.
 */
using System.Collections.Generic;

public sealed class ProductSelection
{
    // product info.
    public List<int> excluded_prod { get; set; }

    public List<PhoneRecord> productdetails { get; set; }

    // telephone numbers.
    public List<CountryInfo> telphone { get; set; }
}
