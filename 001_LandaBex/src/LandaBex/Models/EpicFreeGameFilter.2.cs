/*
 * Filter choices for free games: all, active now, or coming soon.
 */
namespace LandaBex.Models;

public enum EpicFreeGameFilter
{
    Todos,
    Activos,
    Proximamente
}
