/*
 * Stand-in extension point, part of no SDK: the Google Play account behind the GoogleIAB stand-in
 * (billing is a service that is not rebuilt). GoogleIAB.Account holds it; the built-in account owns
 * nothing and refuses every charge. Only test code plugs in an account that pays.
 */
public interface IGooglePlayAccount
{
    /// <summary>Whether the account owns the product (it is listed as a purchase by queryInventory).</summary>
    bool Owns(string sku);

    /// <summary>Charges the account for the product; true if paid (the account then owns it).</summary>
    bool Charge(string sku);

    /// <summary>Uses up an owned product; false if the account does not own it.</summary>
    bool Consume(string sku);
}
