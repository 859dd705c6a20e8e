using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;

using PRIBETRO.App.Resources;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Views.BillsToPay;

namespace PRIBETRO.App.Views.Authorizations
{
    /// <summary>
    /// SelectedTransactions - Exibe listagem de pagamento de títulos selecionados.
    /// </summary>
    /// <remarks>
    /// Versão:         v1.0.
    /// Data criação:   2017-06-02.
    /// </remarks>
    /// <history>
    /// Data última alteração:  2017-06-02.
    /// </history>
    public partial class SelectedTransactions : ContentPage
    {
        #region Variables

        /// <summary>
        /// Coleção para armazenar a coleção de itens selecioandos para serem excluídos da lista.
        /// </summary>
        ObservableCollection<ItemToPayModel> SelectedItemsToAuthorize = new ObservableCollection<ItemToPayModel>();

        #endregion

        #region Contructors

        /// <summary>
        /// Padrão.
        /// </summary>
        public SelectedTransactions()
        {
            InitializeComponent();

            inicializationItensResource();
        }

        /// <summary>
        /// Com Parametro - Inicializa a coleção de itens selecionados e lista ListView.
        /// </summary>
        /// <param name="selectedItemsToAuthorize">Coleção de item selecioandos para enviar para o ListView.</param>
        public SelectedTransactions(ObservableCollection<ItemToPayModel> selectedItemsToAuthorize)
        {
            InitializeComponent();

            inicializationItensResource();

            // The caller's collection is kept by reference. Removals made elsewhere show in the
            // ListView and in the Count check.
            this.SelectedItemsToAuthorize = selectedItemsToAuthorize;

            listViewSelectedTransactions.ItemsSource = selectedItemsToAuthorize;

            this.ContentEmptyCheck();
        }

        #endregion

        #region Functions Events

        /// <summary>
        /// OnResume - Evento utilizada para atualizar a página atual após receber uma entrada na MessagingCenter.
        /// </summary>
        /// <param name="selectedItemsToAuthorize">Coleção de itens retorno da compensação.</param>
        public void OnResume(ObservableCollection<ItemToPayModel> selectedItemsToAuthorize)
        {
            // InitializeComponent runs again on every call, so the XAML view tree is rebuilt
            // before ItemsSource is assigned.
            InitializeComponent();

            inicializationItensResource();
            
            this.SelectedItemsToAuthorize = selectedItemsToAuthorize;

            listViewSelectedTransactions.ItemsSource = selectedItemsToAuthorize;

            this.ContentEmptyCheck();
        }

        /// <summary>
        /// ContentEmptyCheck - Verificação de conteúdo vazio.
        /// </summary>
        /// <remarks>
        /// Verificação de conteúdo vazio. Se vazio, ele mostra content na Page. 
        /// Caso contrário, o ListView populado com os títulos selecionados para pagamento é exibido.
        /// </remarks>
        public void ContentEmptyCheck()
        {
            // The message text is reset on each check, so the empty label always shows the default
            // text.
            this.lblContentEmpty.Text = AppMsg.App_ContentEmptyDefault;

            // Zero items shows only the empty-state content, and one or more shows only the list.
            if (SelectedItemsToAuthorize.Count < 1)
            {
                this.contentEmpty.IsVisible = true;
                this.listViewSelectedTransactions.IsVisible = false;
            }
            else
            {
                this.contentEmpty.IsVisible = false;
                this.listViewSelectedTransactions.IsVisible = true;
            }
        }

        /// <summary>
        /// inicializationItensResource - Inicialização de itens de recurso.
        /// </summary>
        private void inicializationItensResource()
        {
            this.Title = AppMsg.APP0099;
        }
        
        /// <summary>
        /// btnRemoveItem_Clicked - Evento de clique para remover item da coleção.
        /// </summary>
        /// <param name="sender">Objeto do elemento que dispara o evento.</param>
        /// <param name="e">Informações sobre os pârametros de evento.</param>
        /// <remarks>
        /// btnRemoveItem_Clicked - Evento de clique para remover item da coleção.
        /// Como o VerticalItem Stack está em um evento Datatemplate, 
        /// Devemos fazer a conversação de sender para um botão a fim de obter o objeto.
        /// uso das referências de botões subir na árvore de objetos.
        /// </remarks>
        void btnRemoveItem_Clicked(object sender, EventArgs e)
        {
            // The button sits in a DataTemplate, so the bound item comes from its CommandParameter
            // and not from the list selection.
            object objItemToRemove = (sender as Button).CommandParameter;

            if (objItemToRemove == null)
                return;

            // If CommandParameter is not an ItemToPayModel, the cast gives null and null is sent
            // as the message argument.
            ItemToPayModel itemToRemove = objItemToRemove as ItemToPayModel;

            // Each sender is looked up with SingleOrDefault on the exact page type. It is null
            // when that page is not on the navigation stack, and it throws if two instances are
            // stacked.
            BillsToPayList billsToPayList = (BillsToPayList)Navigation.NavigationStack.SingleOrDefault(x => x.GetType() == typeof(BillsToPayList));
            if (billsToPayList != null)
                MessagingCenter.Send<BillsToPayList, ItemToPayModel>(
                    billsToPayList,
                    "SelectedBills",
                    itemToRemove);

            // This message goes out after the one for the bill list. A subscriber to each page
            // type receives the item.
            BillsToPaySummary billsToPaySummary = (BillsToPaySummary)Navigation.NavigationStack.SingleOrDefault(x => x.GetType() == typeof(BillsToPaySummary));
            if (billsToPaySummary != null)
                MessagingCenter.Send<BillsToPaySummary, ItemToPayModel>(
                    billsToPaySummary,
                    "SelectedBills",
                    itemToRemove);

            // Only the empty-state check runs here, and the item is never removed from the
            // collection on this page. The empty message appears only after a receiver of the
            // "SelectedBills" message removes the item from the collection this page shares.
            ContentEmptyCheck();
        }

        #endregion
    }
}
