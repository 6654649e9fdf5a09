/*
 * Switch that runs ItemToggledCommand with ItemToggledCommandParameter whenever IsToggled changes,
 * by listening to its own PropertyChanged. It subscribes in the constructor and unsubscribes in
 * the finalizer.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelnoro.Components {
	public class ParameterSwitch: Switch {

		public ParameterSwitch() {
			Console.WriteLine("New switch");
			Init();
		}

		~ParameterSwitch() {
			Terminate();
		}
		
		private void Init() {
			PropertyChanged += Handle_PropertyChanged;
		}
		
		private void Terminate() {
			PropertyChanged -= Handle_PropertyChanged;
		}
		
		/// <summary>
		/// Both properties default to null and bind two-way by default.
		/// </summary>
		public static BindableProperty ItemToggledCommandProperty = BindableProperty.Create("ItemToggledCommand", typeof(ICommand), typeof(ParameterSwitch), null, BindingMode.TwoWay);
		public static BindableProperty ItemToggledCommandParameterProperty = BindableProperty.Create("ItemToggledCommandParameter", typeof(object), typeof(ParameterSwitch), null, BindingMode.TwoWay);

		/// <summary>
		/// Gets or sets the command.
		/// This is a bindable property.
		/// </summary>
		public ICommand ItemToggledCommand
		{
			get
			{
				return (ICommand)GetValue(ItemToggledCommandProperty);
			}
			set
			{
				SetValue(ItemToggledCommandProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the tapped command parameter.
		/// This is a bindable property.
		/// </summary>
		public object ItemToggledCommandParameter
		{
			get
			{
				return GetValue(ItemToggledCommandParameterProperty);
			}
			set
			{
				SetValue(ItemToggledCommandParameterProperty, value);
			}
		}

		private void Handle_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// Fires for both on and off, including changes set from code; it needs both the
			// command and the parameter to be non-null, so a null parameter means no call.
			if(e.PropertyName.Equals("IsToggled") && ItemToggledCommand != null && ItemToggledCommandParameter != null) {
				ItemToggledCommand.Execute(ItemToggledCommandParameter);
			}
		}
	}
}
