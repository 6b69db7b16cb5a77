/*
 * Declares one parameterless, void OnTapped method for implementing types to supply.
 */
using WelnoLin.Helpers;

namespace WelnoLin.Views.FlowCells
{
    [Preserve(AllMembers = true)]
    public interface IFlowViewCell
    {
        void OnTapped();
    }
}
