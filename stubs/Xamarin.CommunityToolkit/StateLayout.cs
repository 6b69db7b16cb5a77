// Stands in for Xamarin.CommunityToolkit's StateLayout attached properties and StateView: while CurrentState is not
// None and a StateView has that StateKey, the layout shows that view's Content instead of its own children.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public static class StateLayout
    {
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.CreateAttached("CurrentState", typeof(LayoutState),
            typeof(StateLayout), LayoutState.None, propertyChanged: (b, o, n) => Apply(b));

        /// <summary>
        /// The toolkit fades between the content and a state view while this is true, but this stub
        /// never reads it, so Apply swaps views at once whatever it holds.
        /// </summary>
        public static readonly BindableProperty AnimateStateChangesProperty = BindableProperty.CreateAttached("AnimateStateChanges", typeof(bool),
            typeof(StateLayout), true);

        public static readonly BindableProperty StateViewsProperty = BindableProperty.CreateAttached("StateViews", typeof(IList<StateView>),
            typeof(StateLayout), null, defaultValueCreator: b =>
            {
                var views = new ObservableCollection<StateView>();
                views.CollectionChanged += (s, e) => Apply(b);
                return views;
            });

        sealed class Swap
        {
            public List<View> Saved;
            public View Shown;
        }

        static readonly ConditionalWeakTable<BindableObject, Swap> swaps = new ConditionalWeakTable<BindableObject, Swap>();

        public static IList<StateView> GetStateViews(BindableObject b) => (IList<StateView>)b.GetValue(StateViewsProperty);

        static void Apply(BindableObject b)
        {
            if (!(b is Layout<View> layout))
                return;
            var state = (LayoutState)b.GetValue(CurrentStateProperty);
            var next = state == LayoutState.None ? null : GetStateViews(b).FirstOrDefault(v => v.StateKey == state)?.Content;
            var swap = swaps.GetOrCreateValue(b);
            if (swap.Shown == next)
                return;
            if (swap.Shown != null)
            {
                // children the app added meanwhile stay after the restored ones
                layout.Children.Remove(swap.Shown);
                for (int i = swap.Saved.Count - 1; i >= 0; i--)
                    layout.Children.Insert(0, swap.Saved[i]);
            }
            swap.Shown = next;
            if (next != null)
            {
                swap.Saved = layout.Children.ToList();
                layout.Children.Clear();
                layout.Children.Add(next);
            }
        }
    }

    [ContentProperty("Content")]
    public class StateView
    {
        public LayoutState StateKey { get; set; }
        public View Content { get; set; }
    }
}
