/*
 * Top Calmezo button as saved in settings. Each new instance gets a 32-character hex GUID as its
 * Id, which a loaded value replaces when the serializer sets Id. Only Title and Type raise
 * PropertyChanged. Changes to IconPath, SourceFolder or Children do not update bindings until the
 * object is rebound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LandaBex.Models.Calmezo
{
    /// <summary>
    /// Botón superior de Calmezo guardado en los ajustes, con sus hijos guardados (iconos propios).
    /// </summary>
    public class CalmezoTopButtonSetting : INotifyPropertyChanged
    {
        private string _title = string.Empty;
        private CalmezoButtonType _type = CalmezoButtonType.Custom;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Id { get; set; } = Guid.NewGuid().ToString("N");
        public string Title { get => _title; set { _title = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title))); } }
        public CalmezoButtonType Type { get => _type; set { _type = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Type))); } }
        public string IconPath { get; set; } = string.Empty;
        public string SourceFolder { get; set; } = string.Empty;
        public List<CalmezoChildButtonSetting> Children { get; set; } = new List<CalmezoChildButtonSetting>();
    }
}
