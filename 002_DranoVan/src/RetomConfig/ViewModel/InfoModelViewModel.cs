/*
 * Gives views an info model taken from a parent MenuItemsControl, together with mode flags that
 * raise change notices. Setting Parent to a MenuItemsControl copies its current info model and
 * follows its later changes. In design mode, the constructor builds sample data instead.
 * GetProgrammGUID reads the program UID from export metadata on the entry assembly's plugin type.
 */
using System.Linq;
using System.Reflection;
using System.ComponentModel.Composition;

using DranoVan.Windows.Base;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.RetomConfig.Base;
using CalvaZa.Tools;
using CalvaZa.NotifyPropertyChanged;
using CalvaZa.Programms;

namespace DranoVan.RetomConfig.ViewModel
{
	public class InfoModelViewModel : ViewModelBase
	{
		
		[CalvaZa.NotifyPropertyChanged.NoMagic]
		public override object Parent
		{
			get { return base.Parent; }
			set
			{
				base.Parent = value;
				if( this.Parent is MenuItemsControl )
				{
					(this.Parent as MenuItemsControl).InfoModelChange += ( sender, e ) => this.InfoModel = e.Value;
					this.InfoModel = (this.Parent as MenuItemsControl).InfoModel;
				}
			}
		}
		protected IInfo _retominfomodel = null;
		public virtual IInfo InfoModel
		{
			get { return this._retominfomodel; }
			set
			{
				// A change notice is raised only when a different reference is assigned.
				if( this._retominfomodel != value )
				{
					this._retominfomodel = value;
					this.RaisePropertyChanged( "InfoModel" );
				}
			}
		}

		private bool _isAdvancedMode = false;
		public bool IsAdvancedMode
		{
			get { return this._isAdvancedMode; }
			// IsAdvancedMode and IsBasicMode share one field and are always inverses. Each setter
			// raises notices for both names, so bindings to either one update.
			set { if( this._isAdvancedMode != value ) { this._isAdvancedMode = value; this.RaisePropertyChanged( "IsAdvancedMode" ); this.RaisePropertyChanged( () => this.IsBasicMode ); } }
		}
		public bool IsBasicMode
		{
			get { return !this._isAdvancedMode; }
			set { if( this.IsBasicMode != value ) { this._isAdvancedMode = !value; this.RaisePropertyChanged( "IsBasicMode" ); this.RaisePropertyChanged( () => this.IsAdvancedMode ); } }
		}

		private bool _isManualMode = false;
		public virtual bool IsManualMode
		{
			get { return this._isManualMode; }
			set { if( this._isManualMode != value ) { this._isManualMode = value; this.RaisePropertyChanged( "IsManualMode" ); } }
		}

		public bool IsInDesignMode
		{
			get { return CalvaZa.Tools.DesignMode.IsInDesignMode; }
		}

		public InfoModelViewModel()
		{
			// Design mode only: takes a model from Info.GetInfo and sets the LapFault addon on its
			// first working retom, which requires at least one. It then resets that retom's
			// virtual digital inputs and outputs to their defaults.
			if( this.IsInDesignMode )
			{
				this.InfoModel = Info.GetInfo();
				Retom r = this.InfoModel.WorkingRetoms[ 0 ];
				r.Addons = RetDriver.Info.Enums.RetomAddonsEnum.LapFault;
				RetDriver.Info.Extensions.InfoDefaultExtensions.ResetVirtualDigitalInputsToDefault( r, this._retominfomodel );
				RetDriver.Info.Extensions.InfoDefaultExtensions.ResetVirtualDigitalOutputsToDefault( r, this._retominfomodel );
			}
		}
		/// <summary>
		/// Returns -1 unless exactly one entry-assembly type implements IApplicationPlugin and
		/// exactly one of its ExportMetadata attributes is named "ProgrammUID". In that case the
		/// attribute's Value is cast to int. For example, two plugin types give -1.
		/// </summary>
		internal int GetProgrammGUID()
		{
			var assembly = Assembly.GetEntryAssembly();
			var plugInType =  from x in assembly.GetTypes()
									where typeof( IApplicationPlugin ).IsAssignableFrom( x )
									select x;
			if( plugInType != null && plugInType.Count() == 1 )
			{
				var type = plugInType.First();
				var atrs = from x in type.GetCustomAttributes(true)
						   where x is ExportMetadataAttribute
						   select x as ExportMetadataAttribute;
				if( atrs.Count() > 0 )
				{
					var guids = from x in atrs
							   where x.Name.Equals( "ProgrammUID" )
							   select x;
					if( guids.Count() == 1 )
						return (int)guids.First().Value;
				}
			}
			return -1;
		}
	}
}
