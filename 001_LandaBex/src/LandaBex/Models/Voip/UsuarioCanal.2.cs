/*
 * A channel user entry that notifies bindings when its name color, icon or unread count change;
 * identity is fixed at construction and the avatar address is derived from it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Models.Voip
{
    public sealed class UsuarioCanal : INotifyPropertyChanged
    {
        private int _unreadCount;

        private Brush _nombreColor = new SolidColorBrush(Colors.White);
        public Brush NombreColor
        {
            get => _nombreColor;
            set
            {
                // Brushes compare by reference, so assigning a new brush of the same color still
                // raises PropertyChanged.
                if (_nombreColor != value)
                {
                    _nombreColor = value;
                    OnPropertyChanged(nameof(NombreColor));
                }
            }
        }

        /// <summary>
        /// Identity and the derived AvatarUrl never change after construction, so they raise no
        /// notifications.
        /// </summary>
        public string Identity { get; }
        private string _icono;
        public string Icono
        {
            get => _icono;
            set
            {
                if (_icono != value)
                {
                    _icono = value;
                    OnPropertyChanged(nameof(Icono));
                }
            }
        }

        public string AvatarUrl => $"https://community.example/avatars/{Identity}.png";

        public UsuarioCanal(string identity, string icono)
        {
            Identity = identity;
            _icono = icono;
        }

        public int UnreadCount
        {
            get => _unreadCount;
            set
            {
                if (_unreadCount != value)
                {
                    _unreadCount = value;
                    // CallerMemberName supplies "UnreadCount" here; setting the same count again
                    // raises nothing.
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? name = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
