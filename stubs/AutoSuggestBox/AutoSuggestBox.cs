// Stands in for dotMorten.Xamarin.Forms.AutoSuggestBox: a search box whose Text changes raise TextChanged, whose
// ItemsSource holds the suggestions, and whose query the phone submits with SubmitQuery ("enter" on it).
using System;
using System.Collections;
using Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    public class AutoSuggestBox : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(AutoSuggestBox), "",
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((AutoSuggestBox)b).TextChanged?.Invoke(b, new AutoSuggestBoxTextChangedEventArgs()));

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(AutoSuggestBox), Color.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string PlaceholderText { get; set; }
        public IList ItemsSource { get; set; }

        public event EventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;
        public event EventHandler<AutoSuggestBoxQuerySubmittedEventArgs> QuerySubmitted;

        /// <summary>The user submits the typed query.</summary>
        public void SubmitQuery() => QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs());
    }

    public class AutoSuggestBoxTextChangedEventArgs : EventArgs
    {
    }

    public class AutoSuggestBoxQuerySubmittedEventArgs : EventArgs
    {
    }
}
