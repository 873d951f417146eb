/*
 * Holds the state of one selectable childcare-change entry for data binding: a title, an id, the
 * chosen edit flow, the related childcare model and its change options. Each setter stores a new
 * value and raises PropertyChanged with the property's name, and does nothing when the value is
 * equal to the stored one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.BasisschoolFlow
{
  public class OpvangChangeSelectorItem : INotifyPropertyChanged
  {
    private string title;
    private string id;
    private EditFlow chosenFlow;
    private KotKlantbeeldInstellingModel opvang;
    private List<SelectorItemViewModel> changeOptions;

    public string Title
    {
      get => title;
      set
      {
        // Ordinal comparison treats two nulls as equal, so setting null over null raises nothing.
        if (string.Equals(title, value, StringComparison.Ordinal))
          return;
        title = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
      }
    }

    public string Id
    {
      get => id;
      set
      {
        if (string.Equals(id, value, StringComparison.Ordinal))
          return;
        id = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
      }
    }

    public EditFlow ChosenFlow
    {
      get => chosenFlow;
      set
      {
        if (chosenFlow == value)
          return;
        chosenFlow = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChosenFlow)));
      }
    }

    public KotKlantbeeldInstellingModel Opvang
    {
      get => opvang;
      set
      {
        // Static object.Equals uses the model's own Equals, or reference equality if it is not
        // overridden.
        if (Equals(opvang, value))
          return;
        opvang = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Opvang)));
      }
    }

    public List<SelectorItemViewModel> ChangeOptions
    {
      get => changeOptions;
      set
      {
        // List does not override Equals, so this compares references, and changing items in the
        // same list raises no notification.
        if (Equals(changeOptions, value))
          return;
        changeOptions = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChangeOptions)));
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
      // With no subscribers, the null-conditional makes this a no-op.
      PropertyChanged?.Invoke(this, eventArgs);
    }
  }

}
