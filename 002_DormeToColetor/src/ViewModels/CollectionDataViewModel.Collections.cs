/*
 * Holds the state of CollectionDataViewModel: the collections it shows, the instrument they belong
 * to, and lists of customers, employees and formations.
 */
using System.Collections.Generic;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Repositories;
using DormeTo.Coletor.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DormeTo.Coletor.ViewModels
{
    public partial class CollectionDataViewModel : BaseViewModel
    { 

        /// <summary>
        /// Resolved from the Xamarin.Forms DependencyService when the view model is built, so the
        /// repository must be registered before that.
        /// </summary>
        private ICollectionDatasRepository _repository = Xamarin.Forms.DependencyService.Get<ICollectionDatasRepository>();
        private IDialogService Dialog { get; }

        private List<Customer> _customers = new List<Customer>();

        private List<Employee> _emplyees = new List<Employee>();

        public List<Collection> Collections { get; set; } = new List<Collection>();


        private List<Formation> Formations { get; set; } = new List<Formation>();

        public Instrument Instrument { get; set; }

        /// <summary>
        /// A null Collections gives false here and null in CollectionsCount rather than an
        /// exception.
        /// </summary>
        public bool HasCollection { get { return Collections?.Count > 0; } }

        public string CollectionsCount
        {
            get
            {
                return Collections?.Count.ToString();
            }
        }
    }
}
