/*
 * A button that swaps itself for a spinner while work runs. Each bindable property's change
 * callback copies the new value onto the inner Button, so this control only forwards values to it.
 * IsBusy instead switches which of the two overlapping children is visible. Clicks on the inner
 * button and taps anywhere on the view both go through ExecuteCommand. ExecuteCommand runs Command
 * with a null parameter, and only when the control is not busy and CanExecute(null) allows it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelnoLin.CustomControl
{
    public class ButtonWithSpinner : ContentView
    {
        /// <summary>
        /// These change callbacks copy each value onto the inner Button, but they run only when the
        /// value changes. Until a property is set, the inner Button keeps its own value, e.g. its
        /// own font size rather than the 14 declared as the default.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonWithSpinner), null, propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable).MainButton.Text = (string)newValue);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ButtonWithSpinner), Color.Default, propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable).MainButton.TextColor = (Color)newValue);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ButtonWithSpinner), 14d, propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable).MainButton.FontSize = (double)newValue);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(ButtonWithSpinner), null, propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable).MainButton.FontFamily = (string)newValue);
        public static readonly BindableProperty MainBackgroundColorProperty = BindableProperty.Create(nameof(MainBackgroundColor), typeof(Color), typeof(ButtonWithSpinner), Color.Default, propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable).MainButton.BackgroundColor = (Color)newValue);
        /// <summary>
        /// Command has no callback because it is read afresh on every click or tap.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ButtonWithSpinner), null);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ButtonWithSpinner), false, propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable).ShowBusy((bool)newValue));

        private readonly Button MainButton;
        private readonly ActivityIndicator Spinner;

        public ButtonWithSpinner()
        {
            MainButton = new Button();
            MainButton.Clicked += (sender, e) => ExecuteCommand();
            // The spinner starts hidden and stopped to match IsBusy's default of false, which
            // fires no callback.
            Spinner = new ActivityIndicator { IsVisible = false, IsRunning = false };
            // The color follows the MainColor resource, so swapping the theme recolors the
            // spinner.
            Spinner.SetDynamicResource(ActivityIndicator.ColorProperty, "MainColor");
            // Both children sit in the grid's single cell, on top of each other, and ShowBusy
            // decides which one is visible.
            var grid = new Grid();
            grid.Children.Add(MainButton);
            grid.Children.Add(Spinner);
            Content = grid;
            // Taps on the whole view, not only on the button, also reach ExecuteCommand.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => ExecuteCommand();
            GestureRecognizers.Add(tap);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public Color MainBackgroundColor
        {
            get => (Color)GetValue(MainBackgroundColorProperty);
            set => SetValue(MainBackgroundColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// When busy, the button is hidden so it cannot be clicked, and the spinner is shown and
        /// started. Passing false reverses all three.
        /// </summary>
        void ShowBusy(bool busy)
        {
            MainButton.IsVisible = !busy;
            Spinner.IsVisible = busy;
            Spinner.IsRunning = busy;
        }

        void ExecuteCommand()
        {
            // Returns when busy, when no command is bound, or when CanExecute(null) refuses. The
            // command always receives a null parameter.
            if (IsBusy || Command == null || !Command.CanExecute(null))
                return;
            Command.Execute(null);
        }
    }
}
