// Stands in for Xamanimation: a StoryBoard of FadeToAnimations run one after another on its Target by a
// BeginAnimation trigger action; like every animation here, each finishes at once with its final value.
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    public abstract class AnimationBase : BindableObject
    {
        public static readonly BindableProperty RepeatForeverProperty = BindableProperty.Create("RepeatForever", typeof(bool), typeof(AnimationBase), false);

        public bool RepeatForever { get => (bool)GetValue(RepeatForeverProperty); set => SetValue(RepeatForeverProperty, value); }

        internal abstract Task Run(VisualElement target);
    }

    [ContentProperty("Animations")]
    public class StoryBoard : AnimationBase
    {
        public VisualElement Target { get; set; }
        public IList<AnimationBase> Animations { get; } = new List<AnimationBase>();

        // RepeatForever: one pass, since a pass already ends at once
        internal override async Task Run(VisualElement target)
        {
            foreach (var a in Animations)
                await a.Run(Target ?? target);
        }
    }

    public class FadeToAnimation : AnimationBase
    {
        public double Opacity { get; set; }
        public string Duration { get; set; }

        internal override Task Run(VisualElement target)
            => target.FadeTo(Opacity, uint.Parse(Duration ?? "0", CultureInfo.InvariantCulture));
    }

    public class BeginAnimation : TriggerAction<VisualElement>
    {
        public AnimationBase Animation { get; set; }

        protected override void Invoke(VisualElement sender) => Animation?.Run(sender);
    }
}
