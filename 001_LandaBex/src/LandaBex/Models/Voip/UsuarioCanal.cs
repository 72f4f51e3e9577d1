/*
 * Represents a user in a voice channel, identified by an immutable Identity. It exposes a name
 * color, an icon and an unread count. Each of these raises PropertyChanged only when its value
 * actually changes. The avatar URL is derived from Identity.
 */
using LandaBex.Absctracts;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LandaBex.Models.Voip
{
    public sealed class UsuarioCanal : INotifyPropertyChanged
    {
        private Brush _nombreColor = new SolidColorBrush(Microsoft.UI.Colors.White);
        /// <summary>
        /// The comparison is by reference, so assigning a different brush with the same color still
        /// raises an event.
        /// </summary>
        public Brush NombreColor
        {
            get => _nombreColor;
            set
            {
                if (_nombreColor != value)
                {
                    _nombreColor = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _icono;

        /// <summary>
        /// Identity is get-only and set once in the constructor, so AvatarUrl never changes for a
        /// given instance.
        /// </summary>
        public string Identity { get; }

        public string Icono
        {
            get => _icono;
            set
            {
                if (_icono != value)
                {
                    _icono = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Identity is concatenated into the path without any escaping.
        /// </summary>
        public string AvatarUrl => "https://portal.example/avatars/" + Identity + ".png";
        /// <summary>
        /// The icon is written to the backing field, so no PropertyChanged is raised during
        /// construction.
        /// </summary>
        public UsuarioCanal(string identity, string icono)
        {
            Identity = identity;
            _icono = icono;
        }
        private int _unreadCount;
        public int UnreadCount
        {
            get => _unreadCount;
            set
            {
                if (_unreadCount == value)
                    return;

                _unreadCount = value;
                OnPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

}
