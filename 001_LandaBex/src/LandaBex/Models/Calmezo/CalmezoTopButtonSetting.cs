using System;
using System.Collections.Generic;

namespace LandaBex.Models.Calmezo
{
    /// <summary>
    /// Botón superior de Calmezo guardado en los ajustes, con sus hijos guardados (iconos propios).
    /// </summary>
    public class CalmezoTopButtonSetting
    {
        public string Id { get; set; } = Guid.NewGuid().ToString("N");
        public string Title { get; set; } = string.Empty;
        public CalmezoButtonType Type { get; set; } = CalmezoButtonType.Custom;
        public string IconPath { get; set; } = string.Empty;
        public string SourceFolder { get; set; } = string.Empty;
        public List<CalmezoChildButtonSetting> Children { get; set; } = new List<CalmezoChildButtonSetting>();
    }
}
