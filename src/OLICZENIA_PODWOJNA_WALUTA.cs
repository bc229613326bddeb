/*
 * Computes line values and per-VAT-rate totals for a document in its own currency and in PLN,
 * applying a cash discount to every price. CLPozycjaObl holds one line's net price, quantity and
 * rate, both after and before a correction, and its WykonajObliczenia fills the discounted price
 * and value fields. CLObliczenia takes a dictionary of such lines and calls each line's
 * calculation. It then groups the results by VAT rate and turns each group into net, VAT and gross
 * totals, converting to PLN with a single exchange rate. The document mode decides whether gross
 * or net is the base from which the other amounts are derived.
 */
using System;
using System.Collections.Generic;

namespace SelroTro.Obliczenia
{
    /// <summary>
    /// One document line: the constructor stores the inputs, and the computed price and value
    /// fields stay zero until WykonajObliczenia runs.
    /// </summary>
    public class CLPozycjaObl
    {
        public decimal CenaNetto;
        public decimal CenaNettoSkonto;//cena przeliczona skontem
        public decimal CenaNettoSkontoPLN;//cena przeliczona skontem
        public decimal Ilosc;
        public decimal ProcentVat;
        public decimal CenaNettoPrzedKorekta;
        public decimal CenaBruttoPrzedKorektaSkonto;
        public decimal CenaNettoPrzedKorektaSkonto;
        public decimal CenaBruttoPrzedKorektaSkontoPLN;
        public decimal CenaNettoPrzedKorektaSkontoPLN;
        public decimal IloscPrzedKorekta;
        public decimal CenaBruttoSkonto;//cena przeliczona skontem
        public decimal CenaBruttoSkontoPLN;//cena przeliczona skontem
        public decimal WartoscNettoPrzedKorektaSkonto;
        public decimal WartoscBruttoPrzedKorektaSkonto;
        public decimal WartoscVatPrzedKorektaSkonto;
        public decimal WartoscNettoPrzedKorektaSkontoPLN;
        public decimal WartoscBruttoPrzedKorektaSkontoPLN;
        public decimal WartoscVatPrzedKorektaSkontoPLN;
        public decimal WartoscNettoSkonto;
        public decimal WartoscBruttoSkonto;
        public decimal WartoscVatSkonto;
        public decimal WartoscNettoSkontoPLN;
        public decimal WartoscBruttoSkontoPLN;
        public decimal WartoscVatSkontoPLN;
        /// <summary>
        /// Multiplier applied to every net price, for example a discount of 2 gives 1 - 2/100 =
        /// 0.98.
        /// </summary>
        private decimal skonto;
        /// <summary>
        /// CLObliczenia leaves lines with this flag out of SumaIlosci and out of non-correction
        /// totals, but includes them in correction totals.
        /// </summary>
        public bool Skasowana;

        public CLPozycjaObl(decimal cenaNetto, decimal ilosc, decimal procentVat, string oznaczenie_vat,
                            decimal cenaNettoPrzedKorekta, decimal iloscPrzedKorekta, decimal _skonto, bool skasowana, bool skonto_dla_reg_po_staremu)
        {
            this.CenaNetto = cenaNetto;
            this.Ilosc = ilosc;
            this.ProcentVat = procentVat;
            this.CenaNettoPrzedKorekta = cenaNettoPrzedKorekta;
            this.IloscPrzedKorekta = iloscPrzedKorekta;
            Skasowana = skasowana;
            // A 0 discount gives the factor 1, so prices pass through unchanged.
            skonto = 1 - (_skonto / 100);
            // Forcing the factor to 1 overrides _skonto entirely, so no price on this line is
            // discounted.
            if (skonto_dla_reg_po_staremu)//stara wersja naliczania skonta dla regularnych - tylko na potrzeby obliczenia VATu i wartości brutto
                skonto=1;
            // Any label containing "zw" in any letter case turns the rate into -1, whatever
            // procentVat was passed. The maths treats -1 as 0%, but CLObliczenia keeps it as a
            // separate key from a real 0% rate. A null label throws here, because ToLower is
            // called on it.
            if (oznaczenie_vat.ToLower().IndexOf("zw") != -1)
            {
                ProcentVat = -1;
            }
        }
        /// <summary>
        /// Every step rounds to 2 decimals with midpoints away from zero, and each later value is
        /// built from the already rounded earlier ones. kurs turns document-currency amounts into
        /// the PLN fields.
        /// </summary>
        public void WykonajObliczenia(decimal kurs, Ogolne.PrzeliczanieDok przelicz_dok)
        {
            // The -1 exemption marker must become 0 before it enters any formula; ProcentVat
            // itself keeps -1.
            decimal vat = ProcentVat;
            if (vat == -1)
                vat = 0;
            // The discounted price is rounded first, and the PLN price is converted from that
            // rounded price, not from the raw product.
            CenaNettoSkonto = Math.Round(CenaNetto * skonto, 2, MidpointRounding.AwayFromZero);
            CenaNettoSkontoPLN = Math.Round(CenaNettoSkonto * kurs, 2, MidpointRounding.AwayFromZero);
            CenaNettoPrzedKorektaSkonto = Math.Round(CenaNettoPrzedKorekta * skonto, 2, MidpointRounding.AwayFromZero);
            CenaNettoPrzedKorektaSkontoPLN = Math.Round(CenaNettoPrzedKorektaSkonto * kurs, 2, MidpointRounding.AwayFromZero);

            // In VAT mode gross comes first: unit gross price times quantity, with net backed out
            // of that gross.
            if (przelicz_dok == Ogolne.PrzeliczanieDok.VAT)
            {
                // Example: net 10.00 with factor 0.98 gives 9.80; at 23% the unit gross is 9.80 *
                // 1.23 = 12.054, rounded to 12.05.
                CenaBruttoSkonto = Math.Round(CenaNettoSkonto * (1 + (vat / 100)), 2, MidpointRounding.AwayFromZero);
                CenaBruttoSkontoPLN = Math.Round(CenaBruttoSkonto * kurs, 2, MidpointRounding.AwayFromZero);

                // Continuing the example with quantity 3: 12.05 * 3 = 36.15.
                WartoscBruttoSkonto = Math.Round(CenaBruttoSkonto * Ilosc, 2, MidpointRounding.AwayFromZero);
                WartoscBruttoSkontoPLN = Math.Round(WartoscBruttoSkonto * kurs, 2, MidpointRounding.AwayFromZero);
                // 36.15 / 1.23 = 29.3902, which rounds to 29.39, leaving VAT 6.76.
                WartoscNettoSkonto = Math.Round(WartoscBruttoSkonto / (1 + (vat / 100)), 2, MidpointRounding.AwayFromZero);
                // The PLN net is backed out of the PLN gross rather than converted from the
                // foreign net, so the PLN net and VAT always add up to the PLN gross.
                WartoscNettoSkontoPLN = Math.Round(WartoscBruttoSkontoPLN / (1 + (vat / 100)), 2, MidpointRounding.AwayFromZero);
                // Taking VAT as a difference needs no further rounding and keeps net + VAT equal
                // to gross exactly.
                WartoscVatSkonto = WartoscBruttoSkonto - WartoscNettoSkonto;
                WartoscVatSkontoPLN = WartoscBruttoSkontoPLN - WartoscNettoSkontoPLN;

                // The same gross-first chain runs on the pre-correction price and quantity.
                CenaBruttoPrzedKorektaSkonto = Math.Round(CenaNettoPrzedKorektaSkonto * (1 + (vat / 100)), 2, MidpointRounding.AwayFromZero);
                CenaBruttoPrzedKorektaSkontoPLN = Math.Round(CenaBruttoPrzedKorektaSkonto * kurs, 2, MidpointRounding.AwayFromZero);

                WartoscBruttoPrzedKorektaSkonto = Math.Round(CenaBruttoPrzedKorektaSkonto * IloscPrzedKorekta, 2, MidpointRounding.AwayFromZero);
                WartoscBruttoPrzedKorektaSkontoPLN = Math.Round(WartoscBruttoPrzedKorektaSkonto * kurs, 2, MidpointRounding.AwayFromZero);
                WartoscNettoPrzedKorektaSkonto = Math.Round(WartoscBruttoPrzedKorektaSkonto / (1 + (vat / 100)), 2, MidpointRounding.AwayFromZero);
                WartoscNettoPrzedKorektaSkontoPLN = Math.Round(WartoscBruttoPrzedKorektaSkontoPLN / (1 + (vat / 100)), 2, MidpointRounding.AwayFromZero);
                WartoscVatPrzedKorektaSkonto = WartoscBruttoPrzedKorektaSkonto - WartoscNettoPrzedKorektaSkonto;
                WartoscVatPrzedKorektaSkontoPLN = WartoscBruttoPrzedKorektaSkontoPLN - WartoscNettoPrzedKorektaSkontoPLN;

            }
            else
            {
                // In net mode the unit gross price is still filled, but the values below do not
                // use it.
                CenaBruttoSkonto = Math.Round(CenaNettoSkonto * (1 + (vat / 100)), 2, MidpointRounding.AwayFromZero);
                CenaBruttoSkontoPLN = Math.Round(CenaBruttoSkonto * kurs, 2, MidpointRounding.AwayFromZero);

                // Net mode starts from net value: with the same example, 9.80 * 3 = 29.40, VAT
                // 29.40 * 0.23 = 6.762, rounded to 6.76, and gross 36.16. That is 0.01 above the
                // 36.15 that VAT mode gives for the same line.
                WartoscNettoSkonto = Math.Round(CenaNettoSkonto * Ilosc, 2, MidpointRounding.AwayFromZero);
                WartoscNettoSkontoPLN = Math.Round(WartoscNettoSkonto * kurs, 2, MidpointRounding.AwayFromZero);
                WartoscVatSkonto = Math.Round(WartoscNettoSkonto * vat / 100, 2, MidpointRounding.AwayFromZero);
                // The PLN VAT is computed from the PLN net, not converted from the foreign VAT, so
                // the PLN gross below is the exact sum of its two parts.
                WartoscVatSkontoPLN = Math.Round(WartoscNettoSkontoPLN * vat / 100, 2, MidpointRounding.AwayFromZero);
                WartoscBruttoSkonto = WartoscNettoSkonto + WartoscVatSkonto;
                WartoscBruttoSkontoPLN = WartoscNettoSkontoPLN + WartoscVatSkontoPLN;

                CenaBruttoPrzedKorektaSkonto = Math.Round(CenaNettoPrzedKorektaSkonto * (1 + (vat / 100)), 2, MidpointRounding.AwayFromZero);
                CenaBruttoPrzedKorektaSkontoPLN = Math.Round(CenaBruttoPrzedKorektaSkonto * kurs, 2, MidpointRounding.AwayFromZero);

                // The same net-first chain runs on the pre-correction price and IloscPrzedKorekta.
                WartoscNettoPrzedKorektaSkonto = Math.Round(CenaNettoPrzedKorektaSkonto * IloscPrzedKorekta, 2, MidpointRounding.AwayFromZero);
                WartoscNettoPrzedKorektaSkontoPLN = Math.Round(WartoscNettoPrzedKorektaSkonto * kurs, 2, MidpointRounding.AwayFromZero);
                WartoscVatPrzedKorektaSkonto = Math.Round(WartoscNettoPrzedKorektaSkonto * vat / 100, 2, MidpointRounding.AwayFromZero);
                WartoscVatPrzedKorektaSkontoPLN = Math.Round(WartoscNettoPrzedKorektaSkontoPLN * vat / 100, 2, MidpointRounding.AwayFromZero);
                WartoscBruttoPrzedKorektaSkonto = WartoscNettoPrzedKorektaSkonto + WartoscVatPrzedKorektaSkonto;
                WartoscBruttoPrzedKorektaSkontoPLN = WartoscNettoPrzedKorektaSkontoPLN + WartoscVatPrzedKorektaSkontoPLN;
            }
        }
    }   
    /// <summary>
    /// Aggregates a set of lines by VAT rate. Line calculations run first, and the per-rate working
    /// sums are then converted into the public totals and per-rate dictionaries.
    /// </summary>
    public class CLObliczenia
    {
        //wejściowe
        private decimal kurs;
        /// <summary>
        /// Only the Values are read, so the int keys play no part. Each line object is modified in
        /// place by its own WykonajObliczenia.
        /// </summary>
        private Dictionary<int, CLPozycjaObl> lista;
        /// <summary>
        /// When set, the rate groups hold after-minus-before differences and the before and after
        /// groups are filled as well. Deleted lines are included in this case.
        /// </summary>
        private bool korekta;
        Ogolne.PrzeliczanieDok przelicz_dok;
        /// <summary>
        /// Adds the current quantity of non-deleted lines only; it uses no pre-correction quantity
        /// and is not reset between calls.
        /// </summary>
        public decimal SumaIlosci;
        /// <summary>
        /// When set, outside a correction in net mode, the PLN totals are summed from each line's
        /// own PLN amounts instead of the per-rate conversions.
        /// </summary>
        private bool _nowySposobPrzeliczaniaDostawy;
        //wyjściowe
        public decimal WartoscNettoSuma;
        public decimal WartoscNettoSumaPLN;
        public decimal WartoscVatSuma;
        public decimal WartoscVatSumaPLN;
        public decimal WartoscBruttoSuma;
        public decimal WartoscBruttoSumaPLN;
        public decimal WartoscNettoPrzedKorektaSuma;
        public decimal WartoscNettoPrzedKorektaSumaPLN;
        public decimal WartoscVatPrzedKorektaSuma;
        public decimal WartoscVatPrzedKorektaSumaPLN;
        public decimal WartoscBruttoPrzedKorektaSuma;
        public decimal WartoscBruttoPrzedKorektaSumaPLN;
        public decimal WartoscNettoPoKorekcieSuma;
        public decimal WartoscNettoPoKorekcieSumaPLN;
        public decimal WartoscVatPoKorekcieSuma;
        public decimal WartoscVatPoKorekcieSumaPLN;
        public decimal WartoscBruttoPoKorekcieSuma;
        public decimal WartoscBruttoPoKorekcieSumaPLN;

        /// <summary>
        /// Working sum per rate: gross in VAT mode, net otherwise. In a correction it is the
        /// after-minus-before difference. The key -1 stands for exempt lines.
        /// </summary>
        Dictionary<decimal, decimal> wartosc_dla_stawki = new Dictionary<decimal, decimal>();
        /// <summary>
        /// Per-rate sum of the pre-correction values; it receives amounts only in a correction.
        /// </summary>
        Dictionary<decimal, decimal> wartosc_dla_stawki_przed = new Dictionary<decimal, decimal>();
        /// <summary>
        /// Per-rate sum of the post-correction values; it receives amounts only in a correction.
        /// </summary>
        Dictionary<decimal, decimal> wartosc_dla_stawki_po = new Dictionary<decimal, decimal>();

        /// <summary>
        /// Public per-rate results keyed like the working sums. Each rate found on any line gets an
        /// entry, even a rate used only by deleted lines.
        /// </summary>
        public Dictionary<decimal, decimal> WartoscDlaStawki_Netto = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_NettoPLN = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_Brutto = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_BruttoPLN = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_Vat = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_VatPLN = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PrzedNetto = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PrzedNettoPLN = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PrzedBrutto = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PrzedBruttoPLN = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PrzedVat = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PrzedVatPLN = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PoNetto = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PoNettoPLN = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PoBrutto = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PoBruttoPLN = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PoVat = new Dictionary<decimal, decimal>();
        public Dictionary<decimal, decimal> WartoscDlaStawki_PoVatPLN = new Dictionary<decimal, decimal>();

        /// <summary>
        /// Only stores the inputs. No amount is computed until WykonajObliczenia is called.
        /// </summary>
        public CLObliczenia(Dictionary<int, CLPozycjaObl> _lista, decimal _kurs, bool _korekta, Ogolne.PrzeliczanieDok _przelicz_dok, bool nowySposobPrzeliczaniaDostawy)
        {
            kurs = _kurs;
            lista = _lista;
            korekta = _korekta;
            przelicz_dok = _przelicz_dok;
            _nowySposobPrzeliczaniaDostawy = nowySposobPrzeliczaniaDostawy;
        }

        /// <summary>
        /// Runs in two stages: it first calculates each line and adds it into the per-rate working
        /// sums, then derives the totals from those sums. All totals use += and are never reset, so
        /// a second call on the same instance adds onto the first results.
        /// </summary>
        public void WykonajObliczenia()
        {
            foreach (var pozycja in lista.Values)
            {
                // Deleted lines are skipped here, but still get keys and line calculations below.
                if (!pozycja.Skasowana)
                    SumaIlosci += pozycja.Ilosc;
                // Every dictionary gets a zero entry for the line's rate before any += on it,
                // because += on a missing key would throw.
                if (!wartosc_dla_stawki.ContainsKey(pozycja.ProcentVat))
                    wartosc_dla_stawki[pozycja.ProcentVat] = 0;
                if (!wartosc_dla_stawki_przed.ContainsKey(pozycja.ProcentVat))
                    wartosc_dla_stawki_przed[pozycja.ProcentVat] = 0;
                if (!wartosc_dla_stawki_po.ContainsKey(pozycja.ProcentVat))
                    wartosc_dla_stawki_po[pozycja.ProcentVat] = 0;

                if (!WartoscDlaStawki_Brutto.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_Brutto[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_BruttoPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_BruttoPLN[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PrzedBrutto.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PrzedBrutto[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PrzedBruttoPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PrzedBruttoPLN[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PoBrutto.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PoBrutto[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PoBruttoPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PoBruttoPLN[pozycja.ProcentVat] = 0;

                if (!WartoscDlaStawki_Netto.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_Netto[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_NettoPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_NettoPLN[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PrzedNetto.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PrzedNetto[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PrzedNettoPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PrzedNettoPLN[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PoNetto.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PoNetto[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PoNettoPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PoNettoPLN[pozycja.ProcentVat] = 0;

                if (!WartoscDlaStawki_Vat.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_Vat[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_VatPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_VatPLN[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PrzedVat.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PrzedVat[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PrzedVatPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PrzedVatPLN[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PoVat.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PoVat[pozycja.ProcentVat] = 0;
                if (!WartoscDlaStawki_PoVatPLN.ContainsKey(pozycja.ProcentVat))
                    WartoscDlaStawki_PoVatPLN[pozycja.ProcentVat] = 0;

                // The line must be calculated before its value fields are read just below.
                pozycja.WykonajObliczenia(kurs, przelicz_dok);
                if (przelicz_dok == Ogolne.PrzeliczanieDok.VAT)
                {
                    if (korekta)
                    {
                        // Example: a line at 23% going from gross 100.00 before to 80.00 after
                        // adds -20.00 to its rate.
                        wartosc_dla_stawki[pozycja.ProcentVat] = wartosc_dla_stawki[pozycja.ProcentVat] + pozycja.WartoscBruttoSkonto - pozycja.WartoscBruttoPrzedKorektaSkonto;
                        wartosc_dla_stawki_przed[pozycja.ProcentVat] += pozycja.WartoscBruttoPrzedKorektaSkonto;
                        wartosc_dla_stawki_po[pozycja.ProcentVat] += pozycja.WartoscBruttoSkonto;

                        // The loop over wartosc_dla_stawki_przed later assigns this entry, so its
                        // final value is the rate's pre-correction gross total.
                        WartoscDlaStawki_PrzedBrutto[pozycja.ProcentVat] += pozycja.WartoscBruttoPrzedKorektaSkonto;
                    }
                    else
                    {
                        // Outside a correction, deleted lines add nothing to the totals.
                        if (!pozycja.Skasowana)
                        {
                            wartosc_dla_stawki[pozycja.ProcentVat] += pozycja.WartoscBruttoSkonto;
                        }
                    }
                }
                else
                {
                    if (korekta)
                    {
                        // Same difference rule as the VAT branch, with net values.
                        wartosc_dla_stawki[pozycja.ProcentVat] = wartosc_dla_stawki[pozycja.ProcentVat] + pozycja.WartoscNettoSkonto - pozycja.WartoscNettoPrzedKorektaSkonto;
                        wartosc_dla_stawki_przed[pozycja.ProcentVat] += pozycja.WartoscNettoPrzedKorektaSkonto;
                        wartosc_dla_stawki_po[pozycja.ProcentVat] += pozycja.WartoscNettoSkonto;
                    }
                    else
                    {
                        if (!pozycja.Skasowana)
                        {
                            wartosc_dla_stawki[pozycja.ProcentVat] += pozycja.WartoscNettoSkonto;

                            // In this mode the PLN sums collect each line's own rounded PLN
                            // amounts. They can then differ by rounding from the sum of the
                            // per-rate PLN dictionaries, which are still converted from rate
                            // totals below.
                            if (_nowySposobPrzeliczaniaDostawy)
                            {
                                this.WartoscNettoSumaPLN += pozycja.WartoscNettoSkontoPLN;
                                this.WartoscVatSumaPLN += pozycja.WartoscVatSkontoPLN;
                                this.WartoscBruttoSumaPLN += pozycja.WartoscBruttoSkontoPLN;
                                // The before-correction PLN sums take the line's pre-correction
                                // PLN values, and the after-correction sums take its current ones.
                                // The before and after rate loops add only zeros to them outside a
                                // correction.
                                this.WartoscNettoPrzedKorektaSumaPLN += pozycja.WartoscNettoPrzedKorektaSkontoPLN;
                                this.WartoscVatPrzedKorektaSumaPLN += pozycja.WartoscVatPrzedKorektaSkontoPLN;
                                this.WartoscBruttoPrzedKorektaSumaPLN += pozycja.WartoscBruttoPrzedKorektaSkontoPLN;
                                this.WartoscNettoPoKorekcieSumaPLN += pozycja.WartoscNettoSkontoPLN;
                                this.WartoscVatPoKorekcieSumaPLN += pozycja.WartoscVatSkontoPLN;
                                this.WartoscBruttoPoKorekcieSumaPLN += pozycja.WartoscBruttoSkontoPLN;
                            }
                        }
                    }
                    }
                }
            decimal netto = 0;
            // Second stage, VAT mode: each rate's gross sum is split into net and VAT once per
            // rate, not per line.
            if (przelicz_dok == Ogolne.PrzeliczanieDok.VAT)
            {
                // Results do not depend on the order of dictionary keys, since each key only adds
                // to sums.
                foreach (decimal vat in wartosc_dla_stawki.Keys)
                {
                    decimal vat_temp = vat;
                    if (vat_temp == -1)
                        vat_temp = 0;
                    decimal wartosc_brutto = wartosc_dla_stawki[vat];
                    // Example: gross 36.15 at 23% gives net 29.39; a correction difference of
                    // -20.00 gives -16.26 net and -3.74 VAT, because rounding is away from zero.
                    netto = Math.Round(wartosc_brutto / (1 + (vat_temp / 100)), 2, MidpointRounding.AwayFromZero);
                    WartoscBruttoSuma += wartosc_brutto;
                    WartoscNettoSuma += netto;
                    WartoscDlaStawki_Brutto[vat] = wartosc_brutto;
                    WartoscDlaStawki_Netto[vat] = netto;
                    WartoscDlaStawki_Vat[vat] = wartosc_brutto - netto;
                    // Gross, net and VAT are each converted from the foreign amounts and rounded
                    // on their own. PLN VAT can therefore differ by 0.01 from PLN gross minus PLN
                    // net.
                    WartoscDlaStawki_BruttoPLN[vat] = Math.Round(wartosc_brutto * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_NettoPLN[vat] = Math.Round(netto * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_VatPLN[vat] = Math.Round((wartosc_brutto - netto) * kurs, 2, MidpointRounding.AwayFromZero);
                    // The PLN totals are sums of the rounded per-rate PLN amounts, not conversions
                    // of the foreign totals.
                    WartoscNettoSumaPLN += WartoscDlaStawki_NettoPLN[vat];
                    WartoscVatSumaPLN += WartoscDlaStawki_VatPLN[vat];
                    WartoscBruttoSumaPLN += WartoscDlaStawki_BruttoPLN[vat];
                }
                // The VAT total is taken as gross minus net, so it always matches the two rounded
                // totals.
                WartoscVatSuma = WartoscBruttoSuma - WartoscNettoSuma;
                // Same split for the before-correction sums; outside a correction every entry here
                // is zero.
                foreach (decimal vat in wartosc_dla_stawki_przed.Keys)
                {
                    decimal vat_temp = vat;
                    if (vat_temp == -1)
                        vat_temp = 0;
                    decimal wartosc_brutto = wartosc_dla_stawki_przed[vat];
                    netto = Math.Round(wartosc_brutto / (1 + (vat_temp / 100)), 2, MidpointRounding.AwayFromZero);
                    WartoscBruttoPrzedKorektaSuma += wartosc_brutto;
                    WartoscNettoPrzedKorektaSuma += netto;
                    WartoscDlaStawki_PrzedBrutto[vat] = wartosc_brutto;
                    WartoscDlaStawki_PrzedNetto[vat] = netto;
                    WartoscDlaStawki_PrzedVat[vat] = wartosc_brutto - netto;
                    WartoscDlaStawki_PrzedBruttoPLN[vat] = Math.Round(wartosc_brutto * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PrzedNettoPLN[vat] = Math.Round(netto * kurs,2 , MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PrzedVatPLN[vat] = Math.Round((wartosc_brutto - netto) * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscNettoPrzedKorektaSumaPLN += WartoscDlaStawki_PrzedNettoPLN[vat];
                    WartoscVatPrzedKorektaSumaPLN += WartoscDlaStawki_PrzedVatPLN[vat];
                    WartoscBruttoPrzedKorektaSumaPLN += WartoscDlaStawki_PrzedBruttoPLN[vat];
                }
                WartoscVatPrzedKorektaSuma = WartoscBruttoPrzedKorektaSuma - WartoscNettoPrzedKorektaSuma;
                // Same split for the after-correction sums; outside a correction every entry here
                // is zero.
                foreach (decimal vat in wartosc_dla_stawki_po.Keys)
                {
                    decimal vat_temp = vat;
                    if (vat_temp == -1)
                        vat_temp = 0;
                    decimal wartosc_brutto = wartosc_dla_stawki_po[vat];
                    netto = Math.Round(wartosc_brutto / (1 + (vat_temp / 100)), 2, MidpointRounding.AwayFromZero);
                    WartoscBruttoPoKorekcieSuma += wartosc_brutto;
                    WartoscNettoPoKorekcieSuma += netto;
                    WartoscDlaStawki_PoBrutto[vat] = wartosc_brutto;
                    WartoscDlaStawki_PoNetto[vat] = netto;
                    WartoscDlaStawki_PoVat[vat] = wartosc_brutto - netto;
                    WartoscDlaStawki_PoBruttoPLN[vat] = Math.Round(wartosc_brutto * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PoNettoPLN[vat] = Math.Round(netto * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PoVatPLN[vat] = Math.Round((wartosc_brutto - netto) * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscNettoPoKorekcieSumaPLN += WartoscDlaStawki_PoNettoPLN[vat];
                    WartoscVatPoKorekcieSumaPLN += WartoscDlaStawki_PoVatPLN[vat];
                    WartoscBruttoPoKorekcieSumaPLN += WartoscDlaStawki_PoBruttoPLN[vat];
                }
                WartoscVatPoKorekcieSuma = WartoscBruttoPoKorekcieSuma - WartoscNettoPoKorekcieSuma;
            }
            else
            {

                // Second stage, net mode: each rate's net sum is used as it stands, and VAT is
                // computed once per rate from it.
                foreach (decimal vat in wartosc_dla_stawki.Keys)
                {
                    decimal vat_temp = vat;
                    if (vat_temp == -1)
                        vat_temp = 0;
                    WartoscNettoSuma += wartosc_dla_stawki[vat];
                    // Example: net 29.40 at 23% gives 6.762, rounded to 6.76. The exemption marker
                    // -1 gives 0 VAT.
                    WartoscVatSuma += Math.Round(wartosc_dla_stawki[vat] * vat_temp / 100, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_Netto[vat] = wartosc_dla_stawki[vat];
                    WartoscDlaStawki_Vat[vat] = Math.Round(wartosc_dla_stawki[vat] * vat_temp / 100, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_Brutto[vat] = WartoscDlaStawki_Netto[vat] + WartoscDlaStawki_Vat[vat];
                    // Net and VAT are converted separately, and the PLN gross is their sum, so the
                    // PLN parts always add up.
                    WartoscDlaStawki_NettoPLN[vat] = Math.Round(WartoscDlaStawki_Netto[vat] * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_VatPLN[vat] = Math.Round(WartoscDlaStawki_Vat[vat] * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_BruttoPLN[vat] = WartoscDlaStawki_NettoPLN[vat] + WartoscDlaStawki_VatPLN[vat];
                    // With nowySposobPrzeliczaniaDostawy the lines' local values were already
                    // summed above, outside a correction.
                    if (korekta || !_nowySposobPrzeliczaniaDostawy)
                    {
                        WartoscNettoSumaPLN += WartoscDlaStawki_NettoPLN[vat];
                        WartoscVatSumaPLN += WartoscDlaStawki_VatPLN[vat];
                        WartoscBruttoSumaPLN += WartoscDlaStawki_BruttoPLN[vat];
                    }
                }
                // Gross is net plus VAT here, the reverse of the VAT-mode order.
                WartoscBruttoSuma = WartoscNettoSuma + WartoscVatSuma;
                // Same net-first derivation for the before-correction sums, whose PLN amounts are
                // always added to the totals.
                foreach (decimal vat in wartosc_dla_stawki_przed.Keys)
                {
                    decimal vat_temp = vat;
                    if (vat_temp == -1)
                        vat_temp = 0;
                    WartoscNettoPrzedKorektaSuma += wartosc_dla_stawki_przed[vat];
                    WartoscVatPrzedKorektaSuma += Math.Round(wartosc_dla_stawki_przed[vat] * vat_temp / 100, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PrzedNetto[vat] = wartosc_dla_stawki_przed[vat];
                    WartoscDlaStawki_PrzedVat[vat] = Math.Round(wartosc_dla_stawki_przed[vat] * vat_temp / 100, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PrzedBrutto[vat] = WartoscDlaStawki_PrzedNetto[vat] + WartoscDlaStawki_PrzedVat[vat];
                    WartoscDlaStawki_PrzedNettoPLN[vat] = Math.Round(WartoscDlaStawki_PrzedNetto[vat] * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PrzedVatPLN[vat] = Math.Round(WartoscDlaStawki_PrzedVat[vat] * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PrzedBruttoPLN[vat] = WartoscDlaStawki_PrzedNettoPLN[vat] + WartoscDlaStawki_PrzedVatPLN[vat];
                    WartoscNettoPrzedKorektaSumaPLN += WartoscDlaStawki_PrzedNettoPLN[vat];
                    WartoscVatPrzedKorektaSumaPLN += WartoscDlaStawki_PrzedVatPLN[vat];
                    WartoscBruttoPrzedKorektaSumaPLN += WartoscDlaStawki_PrzedBruttoPLN[vat];
                }
                WartoscBruttoPrzedKorektaSuma = WartoscNettoPrzedKorektaSuma + WartoscVatPrzedKorektaSuma;
                // Same net-first derivation for the after-correction sums.
                foreach (decimal vat in wartosc_dla_stawki_po.Keys)
                {
                    decimal vat_temp = vat;
                    if (vat_temp == -1)
                        vat_temp = 0;
                    WartoscNettoPoKorekcieSuma += wartosc_dla_stawki_po[vat];
                    WartoscVatPoKorekcieSuma += Math.Round(wartosc_dla_stawki_po[vat] * vat_temp / 100, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PoNetto[vat] = wartosc_dla_stawki_po[vat];
                    WartoscDlaStawki_PoVat[vat] = Math.Round(wartosc_dla_stawki_po[vat] * vat_temp / 100, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PoBrutto[vat] = WartoscDlaStawki_PoNetto[vat] + WartoscDlaStawki_PoVat[vat];
                    WartoscDlaStawki_PoNettoPLN[vat] = Math.Round(WartoscDlaStawki_PoNetto[vat] * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PoVatPLN[vat] = Math.Round(WartoscDlaStawki_PoVat[vat] * kurs, 2, MidpointRounding.AwayFromZero);
                    WartoscDlaStawki_PoBruttoPLN[vat] = WartoscDlaStawki_PoNettoPLN[vat] + WartoscDlaStawki_PoVatPLN[vat];
                    WartoscNettoPoKorekcieSumaPLN += WartoscDlaStawki_PoNettoPLN[vat];
                    WartoscVatPoKorekcieSumaPLN += WartoscDlaStawki_PoVatPLN[vat];
                    WartoscBruttoPoKorekcieSumaPLN += WartoscDlaStawki_PoBruttoPLN[vat];
                }
                // After this, every Suma field and every per-rate dictionary is filled for the
                // current mode.
                WartoscBruttoPoKorekcieSuma = WartoscNettoPoKorekcieSuma + WartoscVatPoKorekcieSuma;
            }
        }
    }
}
