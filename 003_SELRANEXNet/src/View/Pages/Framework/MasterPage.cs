/*
 * Abstract content page that tracks a detail page and exposes, through a bindable property, the
 * navigation object to use for detail navigation. NavigationDetail follows DetailPage: it becomes
 * that page's Navigation, or this page's own Navigation when there is no detail page.
 */
using System;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Framework
{
    public abstract class MasterPage : ContentPage, IMasterPage
    {
        private string     _pageName;
        private Page       _detailPage;

        public static readonly BindableProperty NavigationDetailProperty =
            BindableProperty.CreateAttached(nameof(NavigationDetail),
                                            typeof(INavigation),
                                            typeof(MasterPage), null);

        protected MasterPage() {
            // DetailPage is still null here, so this always starts as the page's own Navigation.
            this.NavigationDetail = this.DetailPage?.Navigation ?? this.Navigation;
        }

        public string PageName {
            get => this._pageName;
            set {
                if (String.Equals(this._pageName, value, StringComparison.Ordinal))
                    return;
                this._pageName = value;
                this.OnPropertyChanged(nameof(this.PageName));
            }
        }

        public INavigation NavigationDetail {
            get => (INavigation)this.GetValue(NavigationDetailProperty);
            set {
                // Skipping equal values keeps redundant change notifications from being raised.
                if (Equals(this.NavigationDetail, value))
                    return;
                this.SetValue(NavigationDetailProperty, value);
                this.OnPropertyChanged(nameof(this.NavigationDetail));
            }
        }

        public Page DetailPage {
            get => this._detailPage;
            set {
                if (Equals(this._detailPage, value))
                    return;
                this._detailPage = value;
                this.OnPropertyChanged(nameof(this.DetailPage));
                // Runs after the DetailPage notification, so NavigationDetail listeners hear of
                // the change second.
                this.NavigationDetail = this.DetailPage?.Navigation ?? this.Navigation;
            }
        }
    }
}
