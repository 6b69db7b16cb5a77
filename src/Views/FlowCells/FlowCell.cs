/*
 * Four thin wrappers give a ContentView, Grid, StackLayout and ScrollView the IFlowViewCell
 * contract, so any of these layouts can serve as a cell.
 */
using WelnoLin.Helpers;
using Xamarin.Forms;

namespace WelnoLin.Views.FlowCells
{
    [Preserve(AllMembers = true)]
    public class FlowViewCell : ContentView, IFlowViewCell
    {
        public FlowViewCell() : base() { }

        /// <summary>
        /// Does nothing by default, so a tap has no effect until a subclass overrides this; the
        /// same holds for each wrapper below.
        /// </summary>
        public virtual void OnTapped()
        { }
    }
    [Preserve(AllMembers = true)]
    public class FlowGridCell : Grid, IFlowViewCell
    {
        public FlowGridCell() : base() { }

        public virtual void OnTapped()
        { }
    }
    [Preserve(AllMembers = true)]
    public class FlowStackCell : StackLayout, IFlowViewCell
    {
        public FlowStackCell() : base() { }

        public virtual void OnTapped()
        { }
    }
    [Preserve(AllMembers = true)]
    public class FlowScrollCell : ScrollView, IFlowViewCell
    {
        public FlowScrollCell() : base() { }

        public virtual void OnTapped()
        { }
    }
}
