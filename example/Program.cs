/*
 * Builds a four-line sample document and computes it with CLObliczenia in each PrzeliczanieDok
 * mode. The lines are a 23% line, a 23% line with skonto, an 8% line and an exempt "zw" line. For
 * each mode it prints net, VAT and gross per rate and in total, in currency and in PLN side by
 * side.
 */
using System;
using System.Collections.Generic;
using SelroTro.Obliczenia;
using SelroTro.Ogolne;

class Program
{
    static void Main()
    {
        decimal kurs = 4.3125m; // EUR -> PLN
        foreach (PrzeliczanieDok tryb in new[] { PrzeliczanieDok.NETTO, PrzeliczanieDok.VAT })
        {
            // The list is built anew on each pass, so each mode computes its own item objects.
            var lista = new Dictionary<int, CLPozycjaObl>();
            lista[1] = new CLPozycjaObl(12.49m, 3m, 23m, "23", 0m, 0m, 0m, false, false);
            lista[2] = new CLPozycjaObl(100.00m, 1m, 23m, "23", 0m, 0m, 2m, false, false); // 2% skonto
            lista[3] = new CLPozycjaObl(7.35m, 4m, 8m, "8", 0m, 0m, 0m, false, false);
            lista[4] = new CLPozycjaObl(40.00m, 1m, 0m, "zw", 0m, 0m, 0m, false, false);

            // The two false arguments switch off korekta and nowySposob.
            var obl = new CLObliczenia(lista, kurs, false, tryb, false);
            obl.WykonajObliczenia();

            Console.WriteLine("Tryb " + tryb + ", kurs " + kurs);
            Console.WriteLine("{0,6} {1,10} {2,10} {3,10} | {4,10} {5,10} {6,10}", "stawka", "netto", "vat", "brutto", "netto PLN", "vat PLN", "brutto PLN");
            // All six per-rate dictionaries are indexed with the keys of the net one, so a key
            // missing from any of them would throw.
            foreach (decimal stawka in obl.WartoscDlaStawki_Netto.Keys)
            {
                // Exempt lines are keyed -1, so that key is printed as "zw".
                Console.WriteLine("{0,6} {1,10} {2,10} {3,10} | {4,10} {5,10} {6,10}", stawka == -1 ? "zw" : stawka + "%",
                    obl.WartoscDlaStawki_Netto[stawka], obl.WartoscDlaStawki_Vat[stawka], obl.WartoscDlaStawki_Brutto[stawka],
                    obl.WartoscDlaStawki_NettoPLN[stawka], obl.WartoscDlaStawki_VatPLN[stawka], obl.WartoscDlaStawki_BruttoPLN[stawka]);
            }
            Console.WriteLine("{0,6} {1,10} {2,10} {3,10} | {4,10} {5,10} {6,10}", "razem",
                obl.WartoscNettoSuma, obl.WartoscVatSuma, obl.WartoscBruttoSuma,
                obl.WartoscNettoSumaPLN, obl.WartoscVatSumaPLN, obl.WartoscBruttoSumaPLN);
            Console.WriteLine();
        }
    }
}
