using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LandaBex.Models
{ 
    public class SeccionJuegos : INotifyPropertyChanged
    {
        private ObservableCollection<JuegoIndividual> _juegos = new();

        public string Nombre { get; set; }

        public ObservableCollection<JuegoIndividual> Juegos
        {
            get => _juegos;
            set
            {
                if (_juegos == value)
                    return;

                // Desuscribirse del evento de la colección anterior 
                if (_juegos != null)
                    _juegos.CollectionChanged -= Juegos_CollectionChanged;

                _juegos = value ?? new ObservableCollection<JuegoIndividual>();

                // Suscribirse a cambios en la nueva colección
                _juegos.CollectionChanged += Juegos_CollectionChanged;

                OnPropertyChanged(nameof(Juegos));
                OnPropertyChanged(nameof(EstaVacia));
            }
        }

        public bool EstaVacia => Juegos == null || Juegos.Count == 0;

        public SeccionJuegos()
        {
            _juegos.CollectionChanged += Juegos_CollectionChanged;
        }

        /// <summary>
        /// Notifica los cambios en la propiedad EstaVacia cuando la lista cambia lo cual evita crashes al eliminar o añadir juegos
        /// </summary>
        private void Juegos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(EstaVacia));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
