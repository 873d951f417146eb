/*
 * Restricts an Entry to whole numbers within the inclusive range MinimumValue to MaximumValue. On
 * each text change it removes commas and dots, checks the digits, and either keeps the new value
 * or falls back to the previous one. It then shows the kept value with Dutch thousands grouping.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Behaviors
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        #region Properties

        public int MinimumValue
        {
            get
            {
                return _minimumValue;
            }
            set
            {
                if (_minimumValue == value)
                {
                    return;
                }
                _minimumValue = value;
                OnPropertyChanged(nameof(MinimumValue));
            }
        }
        private int _minimumValue;

        public int MaximumValue
        {
            get
            {
                return _maximumValue;
            }
            set
            {
                if (_maximumValue == value)
                {
                    return;
                }
                _maximumValue = value;
                OnPropertyChanged(nameof(MaximumValue));
            }
        }
        private int _maximumValue;


        #endregion

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }


        /// <summary>
        /// Commas and dots are stripped from both texts because the nl-NL formatting below inserts
        /// dots as group separators, which would otherwise fail the next parse.
        /// </summary>
        protected void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entryObj = (Entry)sender;
            var filteredText = string.Empty;

            var previousText = e.OldTextValue;
            previousText = previousText == null ? previousText : previousText.Replace(",", string.Empty).Replace(".", string.Empty).Trim();

            var changedText = e.NewTextValue;
            changedText = changedText == null ? changedText : changedText.Replace(",", string.Empty).Replace(".", string.Empty).Trim();

            // Indien NewTextValue leeg is, dan hoeven we verder het gefilter niet te doen!
            if (string.IsNullOrWhiteSpace(changedText) || changedText.Equals("-"))
            {
                // Detaching before setting Text keeps the assignment from raising this handler
                // again.
                entryObj.TextChanged -= OnEntryTextChanged;
                entryObj.Text = changedText;                                           // gewijzigde waarde overnemen
                entryObj.TextChanged += OnEntryTextChanged;
            }
            else
            {
                // Nu we zeker weten dat we geen lege waarde hebben kunnen we zonder uitzonderingen checken
                var isRegex = Regex.Match(changedText, "^-?\\d*$").Success;
                // Any check failing reverts to the stripped previous text. The checks are an
                // optional minus and digits, fitting in an int, and within range. With
                // MaximumValue 100 and "100" shown, typing a further 0 gives "1000" and puts back
                // "100". An overflowing number also fails the parse and reverts.
                filteredText = (int.TryParse(changedText, out var intValue) && isRegex && intValue >= MinimumValue && intValue <= MaximumValue) ? changedText : previousText;

                entryObj.TextChanged -= OnEntryTextChanged;
                // Typing "1.2345" strips to "12345", parses to 12345 and is shown as "12.345".
                // Text that does not parse, such as a null previous text, is assigned unchanged.
                entryObj.Text = (int.TryParse(filteredText, out var filteredValue) ? filteredValue.ToString("N0", new CultureInfo("nl-NL")) : filteredText);   // gefilterde waarde overnemen
                entryObj.TextChanged += OnEntryTextChanged;
            }
        }

    }
}
