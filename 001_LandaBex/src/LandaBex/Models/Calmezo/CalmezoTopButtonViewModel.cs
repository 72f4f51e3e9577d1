using System.Collections.ObjectModel;

namespace LandaBex.Models.Calmezo
{
    /// <summary>
    /// Botón superior del panel Calmezo con sus hijos ya construidos.
    /// </summary>
    public class CalmezoTopButtonViewModel
    {
        public string Id { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string IconPath { get; set; } = string.Empty;
        public CalmezoButtonType Type { get; set; } = CalmezoButtonType.Custom;
        public ObservableCollection<CalmezoButtonViewModel> Children { get; set; } = new ObservableCollection<CalmezoButtonViewModel>();
    }
}
