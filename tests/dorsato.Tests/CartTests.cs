/*
 * Unit tests of the arithmetic in Cart, LineItem and Invoice, needing no database. They check
 * totals, rounding, the reset of discounts, and the choice between an invoice and a credit note.
 */
using dorsato;
using Xunit;

namespace dorsato.Tests
{
    public class CartTests
    {
        [Fact]
        public void Totals_take_vat_after_settlement_discount()
        {
            Cart basket = new Cart();
            basket.settlement_disc_val = 2.5;
            basket.cart.Add(new LineItem("A1", "Widget", 4, 26.00, 1.00, 20, "T1", false));

            // Four units at 26.00 less 1.00 each gives 100.00. VAT at 20% is charged on 100.00
            // less the 2.5% settlement discount, that is 97.50, giving 19.50.
            basket.round_cart();
            basket.getTotal();

            Assert.Equal(100.00, basket.Total, 2);
            Assert.Equal(19.50, basket.VAT, 2);
            Assert.Equal(19.50, basket.getVat(0), 2);
        }

        [Fact]
        public void Rounding_takes_a_half_penny_away_from_zero()
        {
            Cart basket = new Cart();
            // 0.125 is exact in binary, so the results show the midpoint rule. The expected 0.13
            // and -0.13 differ from Math.Round's default to-even rounding, which gives 0.12.
            basket.cart.Add(new LineItem("A1", "Widget", 1, 0.125, 0, 20, "T1", false));
            basket.cart.Add(new LineItem("B2", "Refund", 1, -0.125, 0, 20, "T1", false));

            basket.round_cart();

            Assert.Equal(0.13, basket.cart[0].Total);
            Assert.Equal(-0.13, basket.cart[1].Total);
        }

        [Fact]
        public void Reset_clears_discounts_but_keeps_an_amended_line()
        {
            Cart basket = new Cart();
            LineItem plain = new LineItem("A1", "Widget", 2, 10.00, 1.00, 20, "T1", true);
            LineItem amended = new LineItem("B2", "Gadget", 1, 8.00, 0.50, 20, "T1", true);
            amended.perm_net();
            basket.cart.Add(plain);
            basket.cart.Add(amended);

            // resetcart zeroes the discount and clears Nett on the plain line. The line after
            // perm_net keeps both.
            basket.resetcart();

            Assert.Equal(0, plain.Discount);
            Assert.False(plain.Nett);
            Assert.Equal(0.50, amended.Discount);
            Assert.True(amended.Nett);
        }
    }

    public class InvoiceTests
    {
        [Fact]
        public void Negative_gross_makes_a_credit_note_and_positive_an_invoice()
        {
            Invoice invoice = new Invoice();

            // PayType is read after each change of Total_GROSS, so it follows the sign of the
            // current gross.
            invoice.Total_GROSS = -12.00;
            Assert.Equal("SC", invoice.getType());
            Assert.Equal("SP", invoice.PayType);

            invoice.Total_GROSS = 12.00;
            Assert.Equal("SI", invoice.getType());
            Assert.Equal("SA", invoice.PayType);
        }
    }
}
