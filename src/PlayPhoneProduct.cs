/*
 * A plain product record, parsed from one "|||"-joined entry and printable through ToString.
 */
using System;

public class PlayPhoneProduct
{
    public string productIdentifier;
    public string title;
    public string description;
    public string price;

    public static PlayPhoneProduct productFromString(string productString)
    {
        PlayPhoneProduct product = new PlayPhoneProduct();
        // "p1|||Gold|||Pack|||0.99" fills all four fields in order. Empty fields are kept because
        // of StringSplitOptions.None, and any count other than four leaves every field null.
        string[] info = productString.Split(new string[] { "|||" }, StringSplitOptions.None);
        if (info.Length == 4)
        {
            product.productIdentifier = info[0];
            product.title = info[1];
            product.description = info[2];
            product.price = info[3];
        }
        return product;
    }

    override public string ToString()
    {
        return string.Format("<PlayPhoneProduct> ID: {0}  Title: {1}  Description: {2}  Price: {3}\n",
            productIdentifier, title, description, price);
    }
}
