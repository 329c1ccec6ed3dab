// Stand-in for the payment channel product record of the platform pay plug-in.
namespace Platform
{
    public class PayChannelProductInfo
    {
    }
}
