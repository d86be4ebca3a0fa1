/*
 * Contract for the main auto-tare view, which receives the auto-tare state, the pump flag, and new
 * sensor and auto-tare parameters.
 */
using JalroLio;
using JalroLio.DevicesParam;
using StateAutotareEnum = JalroLio.DevicesParam.StateAutotareEnum;

namespace BelleVan.ViewModels.Classes
{
    internal interface IACActionsViewMain
    {
        void SetStateAutotare(StateAutotareEnum stateAutotare);

        void SetIsPump(bool isPump);

        void SetNewParam(DeviceLlsParam newparam, AutoTareParam autoTareParam);
    }
}
