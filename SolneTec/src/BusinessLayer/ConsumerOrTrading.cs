/*
 * Two-valued enum that marks a party as consumer or trading.
 */
using Norlania.BusinessLogic;

namespace SolneTec.BusinessLayer
{
    public enum ConsumerOrTrading
    {
        Consumer,
        Trading,
    }
}
