/*
 * Code-behind for a tab that lists and edits collected values, working against the
 * CollectionDataViewModel that SetViewModel places in BindingContext. Choosing a table in the
 * picker, or the page appearing, refreshes the view model's start command, its can-continue check
 * and its values list. A toolbar item builds fill and clean options for the SMC and SMP columns of
 * the selected table and shows them in an action sheet. The chosen text is then matched back to a
 * view model command. Row buttons pass their CommandParameter as a reference id for removal or
 * standard selection.
 */
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
	/// <summary>
	/// Pagina de exibição e inserção de valores coletados
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ValuesTabPage
	{
		public ValuesTabPage()
		{
			InitializeComponent();

			Title = AppResources.Values;
			lblTables.Text = AppResources.Tables;
			lblSelectTable.Text = AppResources.NoTablesSelected;
			BtnAddNewValue.Text = AppResources.AddNewPoint;

			pkrTable.SelectedIndexChanged += PkrTable_SelectedIndexChanged;

			mnuShowAction.Clicked += async (sender, e) =>
			{
				// A null or blank result means no options applied; text that matches no option,
				// such as Cancel, does nothing in ExecuteAction.
				string opcao = await ShowOptions();
				if (!string.IsNullOrWhiteSpace(opcao))
				{
					ExecuteAction(opcao);
				}
			};
		}

		/// <summary>
		/// Exibe opções de ação
		/// </summary>
		/// <returns></returns>
		private async Task<string> ShowOptions()
		{
			CollectionDataViewModel viewModel = BindingContext as CollectionDataViewModel;

			if (viewModel is not null)
			{
				// With no selected table, or when the collection is an assay, the method returns
				// null and no sheet is shown.
				if (viewModel.Collection.SelectedTable is null || viewModel.Collection.IsAssay) return default;
			}
			else
			{
				return default;
			}

			var columns = viewModel.Collection.SelectedTable.Table.Columns;

			var result = string.Empty;

			var options = new System.Collections.Generic.List<string>();

			//Verifica se as duas opções da SMC estão ativas
			if (columns.Any(c => c.Type == EColumnType.SMC) && columns.Any(c => c.Type == EColumnType.SMP))
			{
				// When both column types exist, four options are listed, fill options before clean
				// options.
				options.Add(AppResources.FillSMC);
				options.Add(AppResources.FillSMP);
				options.Add(AppResources.CleanSMC);
				options.Add(AppResources.CleanSMP);
			}
			else //Senão tiver ativa uma delas, mostra apenas as ativas
			{
				// If neither column type exists, options stays empty and the sheet shows only
				// Cancel.
				if (columns.Any(c => c.Type == EColumnType.SMC))
				{
					options.Add(AppResources.FillSMC);
					options.Add(AppResources.CleanSMC);
				}
				else if (columns.Any(c => c.Type == EColumnType.SMP))
				{
					options.Add(AppResources.FillSMP);
					options.Add(AppResources.CleanSMP);
				}
			}
			result = await DisplayActionSheet(null, AppResources.Cancel, null, options.ToArray());
			return result;
		}

		/// <summary>
		/// Executa a ação selecionada pelo usuario
		/// </summary>
		/// <param name="action"></param>
		private void ExecuteAction(string action)
		{
			var viewModel = BindingContext as CollectionDataViewModel;

			// The choice is matched by its localized display text, so these strings must be the
			// same resources ShowOptions adds.
			if (action == AppResources.FillSMC)
			{
				viewModel.ExecuteFillSMCValuesCommand();
			}
			else if (action == AppResources.FillSMP)
			{
				viewModel.ExecuteFillSMPValuesCommand();
			}
			else if (action == AppResources.CleanSMC)
			{
				viewModel.ExecuteCleanSMCValuesCommand();
			}
			else if (action == AppResources.CleanSMP)
			{
				viewModel.ExecuteCleanSMPValuesCommand();
			}
		}



		private void PkrTable_SelectedIndexChanged(object sender, EventArgs e)
		{
			(BindingContext as CollectionDataViewModel)?.StartSequentialCommand.ChangeCanExecute();
			(BindingContext as CollectionDataViewModel)?.CheckCanContinue();
			(BindingContext as CollectionDataViewModel)?.Collection.UpdateValuesList();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Without a view model there is nothing to refresh, so SetViewModel must run before
			// the page appears.
			if (BindingContext is null)
				return;

			(BindingContext as CollectionDataViewModel)?.SetHasStandard();
			(BindingContext as CollectionDataViewModel)?.CheckCanContinue();
			(BindingContext as CollectionDataViewModel)?.Collection.UpdateValuesList();

			// The footer is created only once, and only when a table is selected, adding 100 units
			// of blank space after the last item.
			if (ClItens.Footer == null)
            {
                if ((BindingContext as CollectionDataViewModel)?.Collection.SelectedTable != null)
                {
					ClItens.Footer = new BoxView
					{
						HeightRequest = 100
					};
                }
            }

		}


		/// <summary>
		/// Remover o registro de  coleta
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void btnRemoveRowOnClicked(object sender, EventArgs e)
		{
			// The button's CommandParameter carries the row's reference id, passed on as a string.
			string reference_id = ((sender as ImageButton).CommandParameter).ToString();
			await (BindingContext as CollectionDataViewModel)?.RemoveRowAsync(reference_id);
		}

		/// <summary>
		/// Escolher padrão da coleta
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void btnAddStandardOnClicked(object sender, EventArgs e)
		{
			string reference_id = ((sender as ImageButton).CommandParameter).ToString();
			await (BindingContext as CollectionDataViewModel)?.SelectStandardAsync(reference_id);
		}

		public void SetViewModel(CollectionDataViewModel viewModel)
		{
			// Every handler on this page reads the view model back from BindingContext.
			BindingContext = viewModel;
		}
	}
}
