/*
 * Holds options for starting a test. IsCastomEndTest can be set by anyone, while EndTestCommand is
 * supplied at construction and can be reassigned only inside the assembly. IsNeedRunStart is an
 * assembly-internal flag that starts false.
 */
using System.Windows.Input;

namespace DranoVan.Windows.Base
{
    public class StartTestSettings
    {
        private bool _is_castom_end_test_selector = false;
        private ICommand _end_test_command = null;
        private bool _is_need_run_start = false;

        public bool IsCastomEndTest
        {
            get => _is_castom_end_test_selector;
            set
            {
                _is_castom_end_test_selector = value;
            }
        }

        public ICommand EndTestCommand
        {
            get
            {
                return _end_test_command;
            }
            internal set
            {
                _end_test_command = value;
            }
        }


        internal bool IsNeedRunStart { get => _is_need_run_start; set => _is_need_run_start = value; }

        /// <summary>
        /// The command is stored as given, and IsCastomEndTest stays false until it is set.
        /// </summary>
        public StartTestSettings(ICommand EndTestCommand)
        {
            this._end_test_command = EndTestCommand;
        }
    }

}
