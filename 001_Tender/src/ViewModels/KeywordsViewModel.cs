
/*
 * Backs a popup for editing a list of keyword strings. The caller passes in the collection and a
 * message name. Typed text is trimmed and checked before it is appended, and entries can be
 * removed by value. Done closes the popup, then broadcasts a copy of the list through
 * MessagingCenter under that name; Close only closes it. The passed collection is edited in place,
 * so the caller's instance reflects changes either way.
 */
using Tender.Common;

using System;
using System.Linq;

using System.Windows.Input;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using Xamarin.Forms;

using Tender.Resources;

namespace Tender.ViewModels
{
    public class KeywordsViewModel : ViewModelBase 
	{
		private ObservableCollection<string> _ListItems;

		public ObservableCollection<string> ListItems
		{
			get { return _ListItems; }
			set
			{
				if (_ListItems != value)
				{
					_ListItems = value;
					OnPropertyChanged("ListItems");
				}
			}
		}

		private string _txtKeywords;

		public string txtKeywords
		{
			get { return _txtKeywords; }
			set
			{
				if (_txtKeywords != value)
				{
					_txtKeywords = value;
					OnPropertyChanged("txtKeywords");
				}
			}
		}
		public ICommand DoneCommand { get; set; }
		public ICommand CloseCommand { get; set; }
		public ICommand cmdDelete { get; set; }
		public ICommand AddCommand { get; set; }
		/// <summary>
		/// Used as the MessagingCenter message name, so subscribers must listen on the same string.
		/// </summary>
		private string _selectionName;

		public KeywordsViewModel(ObservableCollection<string> items,string selectionname)
		{
			this._selectionName = selectionname;
			this.ListItems = items;
			DoneCommand = new Command(DoneCall);
			cmdDelete = new Command<object>(CallforDelete);
			AddCommand = new Command(CallforAddKeywords);

			CloseCommand = new Command(async () =>
			 {
				 await NavigationServices.ClosePopupPage(true);
			 });
		}

		private void CallforDelete(object obj)
		{
			try
			{
				if(obj == null)
				{
					return;
                }
				// If no entry matches, keyword is null and Remove finds nothing, so the list is
				// unchanged.
				var keyword = ListItems.Where(a => a == obj.ToString()).FirstOrDefault();
				ListItems.Remove(keyword);
            }catch(Exception ex)
			{
				ExceptionHandler.LogException(ex);
			}
		}

		private async void DoneCall()
		{
			try
			{
				await NavigationServices.ClosePopupPage(true);
				// ToList sends a snapshot, so later edits to ListItems don't alter what
				// subscribers received.
				MessagingCenter.Send(this, this._selectionName, ListItems.ToList());
			}catch(Exception ex)
			{
				ExceptionHandler.LogException(ex);
			}
 		}

		private void CallforAddKeywords()
		{
			try
			{
				// Trimming before the checks makes " tax " a duplicate of "tax", and writes the
				// trimmed text back to the entry.
				txtKeywords = txtKeywords?.Trim();
				if (string.IsNullOrWhiteSpace(txtKeywords))
				{
					AlertMessage.ShowOkAlert(Appresources.val_Keywords, Appresources.lbl_message);
					return;
				}
				if (ListItems.Contains(txtKeywords))
				{
					AlertMessage.ShowOkAlert("Keywords is already added into List.", Appresources.lbl_message);
					return;
				}
				// The duplicate check runs first, so a duplicate entered at ten items gets the
				// duplicate alert.
				if (ListItems.Count == 10)
				{
					AlertMessage.ShowOkAlert(Appresources.val_MaxKeywordLength, Appresources.lbl_message);
					return;
				}
				ListItems.Add(txtKeywords);
				// Clears the entry for the next keyword.
				txtKeywords = "";
			}catch(Exception ex)
			{
				ExceptionHandler.LogException(ex);
			}
		}

	}
}
