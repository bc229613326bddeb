/*
 * xUnit tests that build items and documents, run WykonajObliczenia and compare the results with
 * hand-worked values. Two helpers build items with no before-correction values and no skonto, and
 * documents that come back already computed. The cases cover net-first and gross-first rounding,
 * VAT or net taken once per rate, deleted lines, corrections as after minus before, the nowySposob
 * switch, skonto and exempt lines.
 */
using System.Collections.Generic;
using SelroTro.Obliczenia;
using SelroTro.Ogolne;
using Xunit;

namespace SelroTro.Obliczenia.Tests
{
    public class ObliczeniaTests
    {
        /// <summary>
        /// The designation defaults to the rate's text, so 23m gives "23"; the last constructor
        /// argument is false in every item built here.
        /// </summary>
        static CLPozycjaObl Pozycja(decimal cena, decimal ilosc, decimal vat, string oznaczenie = null, bool skasowana = false)
        {
            return new CLPozycjaObl(cena, ilosc, vat, oznaczenie ?? vat.ToString(), 0m, 0m, 0m, skasowana, false);
        }

        static CLObliczenia Dokument(decimal kurs, bool korekta, PrzeliczanieDok tryb, bool nowySposob, params CLPozycjaObl[] pozycje)
        {
            var lista = new Dictionary<int, CLPozycjaObl>();
            // Keys run from 1 in argument order.
            for (int i = 0; i < pozycje.Length; i++)
                lista[i + 1] = pozycje[i];
            var obl = new CLObliczenia(lista, kurs, korekta, tryb, nowySposob);
            obl.WykonajObliczenia();
            return obl;
        }

        [Fact]
        public void PozycjaWTrybieNetto()
        {
            // The fifth and sixth arguments are the before-correction price and quantity: 10.00 ×
            // 2 gives the 20.00 net asserted below, against 10.00 × 3 = 30.00 now.
            var p = new CLPozycjaObl(10.00m, 3m, 23m, "23", 10.00m, 2m, 0m, false, false);
            p.WykonajObliczenia(4.00m, PrzeliczanieDok.NETTO);

            Assert.Equal(new[] { 10.00m, 40.00m, 12.30m }, new[] { p.CenaNettoSkonto, p.CenaNettoSkontoPLN, p.CenaBruttoSkonto });
            Assert.Equal(new[] { 30.00m, 6.90m, 36.90m }, new[] { p.WartoscNettoSkonto, p.WartoscVatSkonto, p.WartoscBruttoSkonto });
            // PLN values are the currency ones times 4: 30.00 → 120.00 and 6.90 → 27.60.
            Assert.Equal(new[] { 120.00m, 27.60m, 147.60m }, new[] { p.WartoscNettoSkontoPLN, p.WartoscVatSkontoPLN, p.WartoscBruttoSkontoPLN });
            Assert.Equal(new[] { 20.00m, 4.60m, 24.60m }, new[] { p.WartoscNettoPrzedKorektaSkonto, p.WartoscVatPrzedKorektaSkonto, p.WartoscBruttoPrzedKorektaSkonto });
            Assert.Equal(new[] { 80.00m, 18.40m, 98.40m }, new[] { p.WartoscNettoPrzedKorektaSkontoPLN, p.WartoscVatPrzedKorektaSkontoPLN, p.WartoscBruttoPrzedKorektaSkontoPLN });
        }

        [Fact]
        public void PozycjaWTrybieBrutto_ZaokraglaPolowkeOdZera()
        {
            var p = Pozycja(1.01m, 3m, 23m);
            p.WykonajObliczenia(4.125m, PrzeliczanieDok.VAT);

            Assert.Equal(1.24m, p.CenaBruttoSkonto);
            // Gross is fixed first: 1.01 × 1.23 = 1.2423 → 1.24, × 3 = 3.72, net 3.72 / 1.23 =
            // 3.024 → 3.02, and VAT is the 0.70 remainder. In PLN, net 12.48 is 15.35 / 1.23, not
            // 3.02 × 4.125 = 12.46.
            Assert.Equal(new[] { 3.72m, 3.02m, 0.70m }, new[] { p.WartoscBruttoSkonto, p.WartoscNettoSkonto, p.WartoscVatSkonto });
            // 3.72 x 4.125 = 15.345: away from zero gives 15.35, to even would give 15.34.
            Assert.Equal(new[] { 15.35m, 12.48m, 2.87m }, new[] { p.WartoscBruttoSkontoPLN, p.WartoscNettoSkontoPLN, p.WartoscVatSkontoPLN });
        }

        [Fact]
        public void DokumentWTrybieNetto_VatRazNaStawke_SkasowanePominiete()
        {
            var d = Dokument(4.00m, false, PrzeliczanieDok.NETTO, false,
                Pozycja(10.10m, 1m, 23m), Pozycja(10.10m, 1m, 23m), Pozycja(5.00m, 2m, 8m),
                Pozycja(100.00m, 1m, 5m, skasowana: true));

            // Per line the VAT would be 2.32 + 2.32; once per rate it is 20.20 x 23% = 4.65.
            Assert.Equal(new[] { 20.20m, 4.65m, 24.85m }, new[] { d.WartoscDlaStawki_Netto[23m], d.WartoscDlaStawki_Vat[23m], d.WartoscDlaStawki_Brutto[23m] });
            // PLN VAT is the rate's VAT times the exchange rate, 4.65 × 4 = 18.60, rather than
            // 80.80 × 23% = 18.58.
            Assert.Equal(new[] { 80.80m, 18.60m, 99.40m }, new[] { d.WartoscDlaStawki_NettoPLN[23m], d.WartoscDlaStawki_VatPLN[23m], d.WartoscDlaStawki_BruttoPLN[23m] });
            Assert.Equal(new[] { 10.00m, 0.80m, 10.80m }, new[] { d.WartoscDlaStawki_Netto[8m], d.WartoscDlaStawki_Vat[8m], d.WartoscDlaStawki_Brutto[8m] });
            // The deleted 5% line still leaves a 5% key, which holds zeros.
            Assert.Equal(new[] { 0m, 0m, 0m }, new[] { d.WartoscDlaStawki_Netto[5m], d.WartoscDlaStawki_Vat[5m], d.WartoscDlaStawki_BruttoPLN[5m] });
            Assert.Equal(new[] { 30.20m, 5.45m, 35.65m }, new[] { d.WartoscNettoSuma, d.WartoscVatSuma, d.WartoscBruttoSuma });
            Assert.Equal(new[] { 120.80m, 21.80m, 142.60m }, new[] { d.WartoscNettoSumaPLN, d.WartoscVatSumaPLN, d.WartoscBruttoSumaPLN });
            // 1 + 1 + 2; the deleted line's quantity is not counted.
            Assert.Equal(4m, d.SumaIlosci);
        }

        [Fact]
        public void DokumentWTrybieBrutto_NettoRazNaStawke()
        {
            var d = Dokument(4.00m, false, PrzeliczanieDok.VAT, false,
                Pozycja(0.33m, 1m, 23m), Pozycja(0.33m, 1m, 23m), Pozycja(5.00m, 2m, 8m));

            // Per line the net would be 0.33 + 0.33; once per rate it is 0.82 / 1.23 = 0.67.
            Assert.Equal(new[] { 0.82m, 0.67m, 0.15m }, new[] { d.WartoscDlaStawki_Brutto[23m], d.WartoscDlaStawki_Netto[23m], d.WartoscDlaStawki_Vat[23m] });
            // Here the per-rate PLN values are the currency ones times 4, so net is 0.67 × 4 =
            // 2.68, not 3.28 / 1.23 = 2.67.
            Assert.Equal(new[] { 3.28m, 2.68m, 0.60m }, new[] { d.WartoscDlaStawki_BruttoPLN[23m], d.WartoscDlaStawki_NettoPLN[23m], d.WartoscDlaStawki_VatPLN[23m] });
            // The 8% line gives 5.40 × 2 = 10.80 gross with 10.00 net, so the totals are 0.82 +
            // 10.80 and 0.67 + 10.00.
            Assert.Equal(new[] { 11.62m, 10.67m, 0.95m }, new[] { d.WartoscBruttoSuma, d.WartoscNettoSuma, d.WartoscVatSuma });
            Assert.Equal(new[] { 46.48m, 42.68m, 3.80m }, new[] { d.WartoscBruttoSumaPLN, d.WartoscNettoSumaPLN, d.WartoscVatSumaPLN });
        }

        [Theory]
        [InlineData(PrzeliczanieDok.NETTO)]
        [InlineData(PrzeliczanieDok.VAT)]
        public void Korekta_GlowneToPoMinusPrzed(PrzeliczanieDok tryb)
        {
            var d = Dokument(4.00m, true, tryb, false, new CLPozycjaObl(10.00m, 2m, 23m, "23", 10.00m, 3m, 0m, false, false));

            // Before is 10.00 × 3 = 30.00 net and after is 10.00 × 2 = 20.00, so the main net is
            // -10.00 and gross is 24.60 − 36.90 = -12.30. Both modes expect the same figures.
            Assert.Equal(new[] { -12.30m, -10.00m, -2.30m, -49.20m }, new[] { d.WartoscBruttoSuma, d.WartoscNettoSuma, d.WartoscVatSuma, d.WartoscBruttoSumaPLN });
            Assert.Equal(new[] { 36.90m, 30.00m, 6.90m, 147.60m }, new[] { d.WartoscBruttoPrzedKorektaSuma, d.WartoscNettoPrzedKorektaSuma, d.WartoscVatPrzedKorektaSuma, d.WartoscBruttoPrzedKorektaSumaPLN });
            Assert.Equal(new[] { 24.60m, 20.00m, 4.60m, 98.40m }, new[] { d.WartoscBruttoPoKorekcieSuma, d.WartoscNettoPoKorekcieSuma, d.WartoscVatPoKorekcieSuma, d.WartoscBruttoPoKorekcieSumaPLN });
            // The per-rate dictionaries split the same way: main holds the difference, Przed and
            // Po the two sides.
            Assert.Equal(new[] { -12.30m, 36.90m, 24.60m }, new[] { d.WartoscDlaStawki_Brutto[23m], d.WartoscDlaStawki_PrzedBrutto[23m], d.WartoscDlaStawki_PoBrutto[23m] });
        }

        [Fact]
        public void NowySposobPrzeliczaniaDostawy_SumujePLNZPozycjiRaz()
        {
            var d = Dokument(4.125m, false, PrzeliczanieDok.NETTO, true,
                Pozycja(1.01m, 1m, 23m), Pozycja(1.01m, 1m, 23m), Pozycja(1.01m, 1m, 23m));

            // Each line's PLN net 1.01 × 4.125 = 4.166 rounds to 4.17, and its VAT 4.17 × 23% =
            // 0.959 rounds to 0.96. Three lines sum to 12.51 and 2.88, whereas converting the rate
            // total 3.03 × 4.125 = 12.499 would give 12.50.
            Assert.Equal(new[] { 12.51m, 2.88m, 15.39m }, new[] { d.WartoscNettoSumaPLN, d.WartoscVatSumaPLN, d.WartoscBruttoSumaPLN });
            // Without korekta the after-correction total equals the main one.
            Assert.Equal(15.39m, d.WartoscBruttoPoKorekcieSumaPLN);
        }

        [Fact]
        public void Skonto_ObnizaCene_ChybaZeLiczonePoStaremu()
        {
            var ze_skontem = new CLPozycjaObl(100.00m, 1m, 23m, "23", 100.00m, 1m, 2m, false, false);
            var po_staremu = new CLPozycjaObl(100.00m, 1m, 23m, "23", 100.00m, 1m, 2m, false, true);
            ze_skontem.WykonajObliczenia(1m, PrzeliczanieDok.NETTO);
            po_staremu.WykonajObliczenia(1m, PrzeliczanieDok.NETTO);

            // The 2% skonto takes 100.00 to 98.00 in both the current and the before-correction
            // price.
            Assert.Equal(new[] { 98.00m, 98.00m }, new[] { ze_skontem.CenaNettoSkonto, ze_skontem.CenaNettoPrzedKorektaSkonto });
            // With the last argument true, the skonto is not applied to the price.
            Assert.Equal(100.00m, po_staremu.CenaNettoSkonto);
        }

        [Theory]
        [InlineData(PrzeliczanieDok.NETTO)]
        [InlineData(PrzeliczanieDok.VAT)]
        public void Zwolniona_PodKluczemMinusJeden_LiczonaJakZeroProcent(PrzeliczanieDok tryb)
        {
            // The "Zw" designation outranks the 23 passed as the rate.
            var d = Dokument(2.00m, false, tryb, false, Pozycja(50.00m, 1m, 23m, "Zw"));

            Assert.False(d.WartoscDlaStawki_Netto.ContainsKey(23m));
            Assert.Equal(new[] { 50.00m, 0m, 50.00m }, new[] { d.WartoscDlaStawki_Netto[-1m], d.WartoscDlaStawki_Vat[-1m], d.WartoscDlaStawki_Brutto[-1m] });
            // With VAT at zero, gross PLN is 50.00 × 2 = 100.00.
            Assert.Equal(100.00m, d.WartoscBruttoSumaPLN);
        }
    }
}
