/*
 * Stand-in extension point, part of no SDK: the Amazon Appstore account behind the AmazonIAP stand-in
 * (billing is a service that is not rebuilt). AmazonIAP.Account holds it; the built-in account owns
 * nothing and refuses every charge. Only test code plugs in an account that pays.
 */
using System.Collections.Generic;

public interface IAmazonAccount
{
    /// <summary>The skus the account owns (reported as receipts by a purchase updates request).</summary>
    IEnumerable<string> OwnedSkus();

    /// <summary>Charges the account for the product; true if paid (the account then owns it).</summary>
    bool Charge(string sku);
}
