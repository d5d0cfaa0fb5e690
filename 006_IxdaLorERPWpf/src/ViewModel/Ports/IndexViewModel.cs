/*
 * Backs a port maintenance screen: a searchable list of ports plus a two-field form used both to
 * create a port and to edit one. Every command gets an app instance from the services object and
 * calls its Port operations. Create, edit and delete responses are shown to the user, and on
 * success the form is reset and the list reloaded. Whether Save creates or edits depends on
 * _editingId, which the Edit command sets from the selected port and the New command clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Localization;
using System.Collections.ObjectModel;
using IxdaLor.ERP.Core.Models.Ports;
using Microsoft.Win32;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Wpf.ViewModel.Ports
{
	public class IndexViewModel : NotifyPropertyChanged
	{
		readonly ERPServices _services;

		public ObservableCollection<OutputModel> Ports { get; } = new ObservableCollection<OutputModel>();

		// null while creating a new port, otherwise the id of the port being edited
		Guid? _editingId;

		OutputModel _selectedPort;
		string _name;
		string _englishName;
		string _searchTerm;
		string _statusText;

		public IndexViewModel()
		{
			_services = new ERPServices();

			SaveCommand = new RelayCommand(SaveAsync);
			NewCommand = new RelayCommand(ResetForm);
			EditCommand = new RelayCommand(LoadSelectedIntoForm);
			DeleteCommand = new RelayCommand(DeleteAsync);
			SearchCommand = new RelayCommand(ReloadAsync);
		}

		public RelayCommand SaveCommand { get; }
		public RelayCommand NewCommand { get; }
		public RelayCommand EditCommand { get; }
		public RelayCommand DeleteCommand { get; }
		public RelayCommand SearchCommand { get; }

		public OutputModel SelectedPort
		{
			get { return _selectedPort; }
			set { _selectedPort = value; OnPropertyChange(this, "SelectedPort"); }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; OnPropertyChange(this, "Name"); }
		}

		public string EnglishName
		{
			get { return _englishName; }
			set { _englishName = value; OnPropertyChange(this, "EnglishName"); }
		}

		public string SearchTerm
		{
			get { return _searchTerm; }
			set { _searchTerm = value; OnPropertyChange(this, "SearchTerm"); }
		}

		public string StatusText
		{
			get { return _statusText; }
			private set { _statusText = value; OnPropertyChange(this, "StatusText"); }
		}

		public async Task LoadAsync()
		{
			await ReloadAsync();
		}

		private async Task ReloadAsync()
		{
			ERPApp app = await _services.InitializeAsync(false);
			Response<ICollection<OutputModel>> response = await app.Port.IndexAsync(SearchTerm);

			// On a failed query only the message is shown; the existing list and status text stay
			// as they were.
			if (!response.IsValid)
			{
				_services.DisplayMessage(response);
				return;
			}

			// The list is cleared and refilled in place, so the view stays bound to the same
			// get-only collection.
			Ports.Clear();

			foreach (var port in response.Model)
			{
				Ports.Add(port);
			}

			// With no results the none-registered text is shown; otherwise the count is the format
			// argument, so three ports give PortsCountLabel formatted with 3.
			StatusText = Ports.Count == 0
				? TranslationSource.Instance["PortsNoneRegistered"]
				: string.Format(TranslationSource.Instance["PortsCountLabel"], Ports.Count);
		}

		private async Task SaveAsync()
		{
			var model = new InputModel
			{
				Name = Name,
				EnglishName = EnglishName
			};

			Response<OutputModel> response;

			ERPApp app = await _services.InitializeAsync(false);

			// A value here means the form was filled by the Edit command, so the same input is
			// sent as an edit of that id.
			if (_editingId.HasValue)
			{
				response = await app.Port.EditAsync(_editingId.Value, model);
			}
			else
			{
				response = await app.Port.CreateAsync(model);
			}

			// The message is shown on success and on failure; only success clears the form, so a
			// failed save keeps the typed values.
			_services.DisplayMessage(response);

			if (!response.IsValid)
			{
				return;
			}

			ResetForm();
			await ReloadAsync();
		}

		private async Task DeleteAsync()
		{
			if (SelectedPort == null)
			{
				return;
			}

			if (!_services.Confirm(string.Format(TranslationSource.Instance["PortDeleteConfirm"], SelectedPort.Name)))
			{
				return;
			}

			ERPApp app = await _services.InitializeAsync(false);
			Response response = await app.Port.DeleteAsync(SelectedPort.Id);

			_services.DisplayMessage(response);

			if (!response.IsValid)
			{
				return;
			}

			// Resetting also clears _editingId, so the next save creates a new port rather than
			// editing the deleted one.
			ResetForm();
			await ReloadAsync();
		}

		private void LoadSelectedIntoForm()
		{
			if (SelectedPort == null)
			{
				return;
			}

			_editingId = SelectedPort.Id;
			Name = SelectedPort.Name;
			EnglishName = SelectedPort.EnglishName;
		}

		private void ResetForm()
		{
			_editingId = null;
			Name = string.Empty;
			EnglishName = string.Empty;
		}
	}
}
