/*
 * Un servidor de Minecraft tal como lo devuelve ServerAPI. Las listas de la página Minecraft
 * enlazan Name, Type, MinecraftVersion y StateSummary; UpdateFrom copia un registro recién leído
 * sobre el elemento de la lista y avisa a los enlaces para que las filas se redibujen.
 */
using System.ComponentModel;

namespace LandaBex.Services.Api;

public sealed class MinecraftServerDto : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public string Name { get; set; } = string.Empty;
    /// <summary>"Vanilla", "NeoForge" o "Paper".</summary>
    public string Type { get; set; } = string.Empty;
    public string MinecraftVersion { get; set; } = string.Empty;
    public string? DistributionVersion { get; set; }
    public int Port { get; set; }
    /// <summary>Estado de instalación: "Ready", "ReadyForEula", "StartupValidationFailed", …</summary>
    public string Status { get; set; } = string.Empty;
    /// <summary>Estado del proceso: "Stopped", "Starting", "Running", "Stopping" o "Failed".</summary>
    public string RuntimeState { get; set; } = string.Empty;
    public int? RuntimeProcessId { get; set; }
    public bool EulaAccepted { get; set; }
    public string? LastError { get; set; }

    /// <summary>
    /// Se puede arrancar un servidor instalado, con la EULA aceptada y sin proceso en marcha.
    /// </summary>
    public bool CanStart => Status == "Ready" && EulaAccepted && RuntimeState is "Stopped" or "Failed";

    /// <summary>
    /// Instalación y proceso separados por «·»; la página lee la segunda parte como estado del proceso.
    /// </summary>
    public string StateSummary => $"{Status switch { "Ready" => "Listo", "ReadyForEula" => "Pendiente de EULA", "StartupValidationFailed" => "Validación fallida", _ => Status }} · {RuntimeState switch { "Running" => "en ejecución", "Starting" => "iniciándose", "Stopping" => "deteniéndose", "Failed" => "con error", _ => "detenido" }}";

    public void UpdateFrom(MinecraftServerDto other)
    {
        Name = other.Name;
        Type = other.Type;
        MinecraftVersion = other.MinecraftVersion;
        DistributionVersion = other.DistributionVersion;
        Port = other.Port;
        Status = other.Status;
        RuntimeState = other.RuntimeState;
        RuntimeProcessId = other.RuntimeProcessId;
        EulaAccepted = other.EulaAccepted;
        LastError = other.LastError;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }

    /// <summary>
    /// Vuelve a avisar de los miembros que deciden qué acciones muestra la fila.
    /// </summary>
    public void RefreshPermissions() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanStart)));
}
