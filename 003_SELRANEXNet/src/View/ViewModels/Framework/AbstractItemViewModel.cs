/*
 * Wraps one model object in a view model, passing kruimelpad to the base class and notifying
 * bindings when the model changes.
 */
using SELRANEX.Net.Data.Entities.Interfaces;

namespace SELRANEX.Net.View.ViewModels.Framework
{
	public abstract class AbstractItemViewModel<TModel> : AbstractViewModel
		where TModel : IModel<TModel>
	{
		private TModel model;

		protected AbstractItemViewModel(string kruimelpad, TModel model) : base(kruimelpad)
		{
			Model = model;
		}

		public TModel Model
		{
			get => model;
			// Private setter, so only the constructor assigns the model.
			private set
			{
				if (Equals(model, value))
					return;

				model = value;
				OnPropertyChanged(nameof(Model));
			}
		}
	}
}
