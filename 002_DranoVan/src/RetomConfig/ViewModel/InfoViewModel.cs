/*
 * Wraps an InfoModel for binding. It exposes the model's virtual analog, digital and auxiliary DC
 * channel collections and its working retoms, and it records that the model has been replaced.
 */
using System.Collections.ObjectModel;

using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info.Model;
using RetDriver.Info;
using RetDriver.Info.Extensions;
using RetDriver.Info.Base;

namespace DranoVan.RetomConfig.ViewModel
{
    public class InfoViewModel : PropertyChangedBase
    {
        private InfoModel _model = null;
        public InfoModel Model
        {
            get { return this._model; }
            set 
            {
                if( _model != value )
                {
                    this._model = value;
                    // Any assignment of a different model sets IsChanged, including an assignment
                    // of null. The setter is private, and nothing in this class sets it back to
                    // false.
                    this.IsChanged = true;
                    this.RaisePropertyChanged( "Model" );
                }
            }
        }


        private bool _isChanged = false;

        public bool IsChanged
        {
            get { return _isChanged; }
            private set
            {
                if( _isChanged != value )
                {
                    _isChanged = value;
                    this.RaisePropertyChanged( "IsChanged" );
                }
            }
        }

        /// <summary>
        /// These pass-throughs read Model on every access, so bindings get the model's own
        /// collection instances. Reading them while Model is null throws a NullReferenceException.
        /// </summary>
        public ObservableCollectionEx<AnalogOutputInfo> VirtualAnalogOutputChanels
        {
            get { return this.Model.VirtualAnalogOutputChanels; }
        }

        public ObservableCollectionEx<AnalogInputInfo> VirtualAnalogInputChanels
        {
            get { return this.Model.VirtualAnalogInputChanels; }
        }

        public ObservableCollectionEx<DigitalInputInfo> VirtualDigitalInputs
        {
			get { return this.Model.VirtualDigitalInputs; }
        }

        public ObservableCollectionEx<DigitalOutputInfo> VirtualDigitalOutputs
        {
            get { return this.Model.VirtualDigitalOutputs; }
        }

		public ObservableCollectionEx<AnalogOutputInfo> VirtualAuxDCChanels
		{
			get { return this.Model.VirtualAuxDCChanels; }
		}

		public RetomCollection WorkingRetoms
		{
			get { return this.Model.WorkingRetoms; }
		}
										 
		public ObservableCollection<Retom> AssociatedRetoms
		{
			get { return null; }
		}
	
	}
}
