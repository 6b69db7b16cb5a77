// Stand-in for Xamarin.Forms Device, DependencyService, MessagingCenter, OnIdiom, Command,
// animations (finish at once with final values) and the attributes XAML reads (ContentProperty, Parameter).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Services here run in-process where Xamarin.Forms goes through platform services:
    /// DependencyService returns only instances passed to RegisterSingleton, with no assembly
    /// attribute scan, and MessagingCenter also delivers to a subscription whose sender type is a
    /// base of the sent type, where Xamarin.Forms matches the exact type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        /// <summary>
        /// The flags are ignored here, while Xamarin.Forms keeps them for feature checks.
        /// </summary>
        public static void SetFlags(IReadOnlyList<string> flags) { }

        /// <summary>Posts to the UI SynchronizationContext captured by Application (inline when there is none).</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            var ctx = Application.SyncContext;
            if (ctx == null)
                action();
            else
                ctx.Post(_ => action(), null);
        }

        /// <summary>Runs the callback on the UI context after each interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Instances)
                Instances[typeof(T)] = instance;
        }

        /// <summary>The registered implementation (one shared instance), or null when none is registered.</summary>
        public static T Get<T>() where T : class
        {
            lock (Instances)
                return Instances.TryGetValue(typeof(T), out var o) ? (T)o : null;
        }
    }

    /// <summary>
    /// Empty here, whereas Xamarin.Forms declares Send, Subscribe and Unsubscribe on this
    /// interface, so Instance offers no methods.
    /// </summary>
    public interface IMessagingCenter { }

    public class MessagingCenter : IMessagingCenter
    {
        public static IMessagingCenter Instance { get; } = new MessagingCenter();
        static readonly List<(WeakReference subscriber, string message, Type sender, Type args, Action<object, object> call)> Subs
            = new List<(WeakReference, string, Type, Type, Action<object, object>)>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver(sender, message, typeof(TSender), typeof(TArgs), args);
        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver(sender, message, typeof(TSender), null, null);

        static void Deliver(object sender, string message, Type tsender, Type targs, object args)
        {
            List<Action<object, object>> calls;
            lock (Subs)
            {
                Subs.RemoveAll(s => !s.subscriber.IsAlive);
                calls = Subs.Where(s => s.message == message && s.sender.IsAssignableFrom(tsender) && s.args == targs).Select(s => s.call).ToList();
            }
            foreach (var c in calls)
                c(sender, args);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            lock (Subs)
                Subs.Add((new WeakReference(subscriber), message, typeof(TSender), typeof(TArgs),
                    (s, a) => { if (source == null || source == s) callback((TSender)s, (TArgs)a); }));
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            lock (Subs)
                Subs.Add((new WeakReference(subscriber), message, typeof(TSender), null,
                    (s, a) => { if (source == null || source == s) callback((TSender)s); }));
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            lock (Subs)
                Subs.RemoveAll(s => s.subscriber.Target == subscriber && s.message == message && s.sender == typeof(TSender) && s.args == typeof(TArgs));
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            lock (Subs)
                Subs.RemoveAll(s => s.subscriber.Target == subscriber && s.message == message && s.sender == typeof(TSender) && s.args == null);
        }
    }

    public class OnIdiom<T>
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }
        public T Desktop { get; set; }
        public T TV { get; set; }
        public T Watch { get; set; }

        public static implicit operator T(OnIdiom<T> onIdiom)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone: return onIdiom.Phone;
                case TargetIdiom.Tablet: return onIdiom.Tablet;
                case TargetIdiom.Desktop: return onIdiom.Desktop;
                case TargetIdiom.TV: return onIdiom.TV;
                case TargetIdiom.Watch: return onIdiom.Watch;
                default: return default(T);
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;

        /// <summary>
        /// A null action is not rejected here, unlike Xamarin.Forms, which throws
        /// ArgumentNullException; the NullReferenceException comes only when Execute runs.
        /// </summary>
        public Command(Action execute) : this(o => execute()) { }
        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// There are no canExecute overloads or ChangeCanExecute, so every command reports
        /// executable and the event is never raised.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute(parameter);
    }

    public class Easing
    {
        /// <summary>
        /// The function is dropped and there is no Ease method, unlike Xamarin.Forms.
        /// </summary>
        public Easing(Func<double, double> easingFunc) { }
        public static readonly Easing Linear = new Easing(x => x);
    }

    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    /// <summary>An animation tree; running it calls every callback once with its final value.</summary>
    public class Animation
    {
        readonly List<Animation> _children = new List<Animation>();
        readonly Action<double> _callback;
        readonly double _end;
        readonly Action _finished;

        public Animation() { }
        public Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null, Action finished = null)
        {
            _callback = callback;
            _end = end;
            _finished = finished;
        }

        public Animation WithConcurrent(Action<double> callback, double start = 0, double end = 1, Easing easing = null, double beginAt = 0, double finishAt = 1)
        {
            _children.Add(new Animation(callback, start, end, easing));
            return this;
        }

        internal void RunToEnd()
        {
            _callback?.Invoke(_end);
            foreach (var c in _children)
                c.RunToEnd();
            _finished?.Invoke();
        }
    }

    public static class AnimationExtensions
    {
        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            // Rate, length and repeat are ignored, so a repeating animation runs once and finishes
            // before this returns.
            animation.RunToEnd();
            finished?.Invoke(1, false);
        }
    }

    /// <summary>View animations: each sets its final value at once and returns a completed task (false = not cancelled).</summary>
    public static class ViewExtensions
    {
        static readonly Task<bool> Done = Task.FromResult(false);

        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Done; }
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Done; }
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x;
            view.TranslationY = y;
            return Done;
        }
    }
}
