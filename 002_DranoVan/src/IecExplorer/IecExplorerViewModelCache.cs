/*
 * Keeps view models in one list that every instance shares, because the field is static. It looks
 * them up by comparing their Options with Equals and returns null when none matches.
 */
using System.Collections.Generic;

namespace DranoVan.IecExplorer
{
    public class IecExplorerViewModelCache
    {
        private static List<IecExplorerViewModel> _CachedViewModels = new List<IecExplorerViewModel>();
        
        public void Add(IecExplorerViewModel viewModel) => _CachedViewModels.Add(viewModel);

        public IecExplorerViewModel Get(IecExplorerViewModelOptions viewModelOptions)
        {
            foreach (var viewModel in _CachedViewModels)
            {
                // The first match wins. If two cached view models have equal options, Get always
                // returns the one added earlier.
                if (viewModel.Options.Equals(viewModelOptions))
                    return viewModel;
            }

            return null;
        }
    }
}
