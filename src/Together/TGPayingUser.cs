/*
 * Holds a four-value enum valued zero to three, TGNonPayingUser first.
 */
namespace Together
{
    public enum TGPayingUser
    {
        TGNonPayingUser,
        TGSmallPaymentUser,
        TGMediumPaymentUser,
        TGLargePaymentUser

    }
}
