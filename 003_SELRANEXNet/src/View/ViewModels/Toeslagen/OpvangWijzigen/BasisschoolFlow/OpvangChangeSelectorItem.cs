/*
 * A bindable selector entry that carries a title, an id, a chosen edit flow, a childcare model and
 * a list of change options. Each setter stores a new value and then raises PropertyChanged with
 * that property's name, but only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.BasisschoolFlow
{
    public class OpvangChangeSelectorItem : INotifyPropertyChanged
    {
        private string title;
        private string id;
        private EditFlow chosenFlow;
        private KlantbeeldInstellingModel opvang;
        private List<SelectorItemViewModel> changeOptions;

        /// <summary>
        /// Handlers are kept in this field, with the event's add and remove forwarding to it, so
        /// that serializers which honor this attribute leave subscribers out.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        public string Title
        {
            get { return title; }
            set
            {
                // Ordinal comparison means that only an exact character match, or null replacing
                // null, is treated as unchanged and raises no event.
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }
                title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        public string Id
        {
            get { return id; }
            set
            {
                if (string.Equals(id, value, StringComparison.Ordinal))
                {
                    return;
                }
                id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        public EditFlow ChosenFlow
        {
            get { return chosenFlow; }
            set
            {
                if (chosenFlow == value)
                {
                    return;
                }
                chosenFlow = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChosenFlow)));
            }
        }

        public KlantbeeldInstellingModel Opvang
        {
            get { return opvang; }
            set
            {
                // Static Equals handles nulls first and then defers to the model's own Equals, so
                // an equal but distinct instance raises no event.
                if (Equals(opvang, value))
                {
                    return;
                }
                opvang = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Opvang)));
            }
        }

        public List<SelectorItemViewModel> ChangeOptions
        {
            get { return changeOptions; }
            set
            {
                // List equality is by reference, so editing the current list's contents never
                // notifies; assign a new list to signal a change.
                if (Equals(changeOptions, value))
                {
                    return;
                }
                changeOptions = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChangeOptions)));
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // When no handler is attached, the null-conditional call makes this do nothing.
            propertyChanged?.Invoke(this, eventArgs);
        }
    }
}
