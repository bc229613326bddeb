/*
 * Chooses whether computation starts from net prices (NETTO) or gross ones (VAT).
 */
namespace SelroTro.Ogolne
{
    public enum PrzeliczanieDok
    {
        NETTO,
        VAT
    }
}
