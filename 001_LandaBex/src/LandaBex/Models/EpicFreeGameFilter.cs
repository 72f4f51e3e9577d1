/*
 * Filter for a free-games list: all, currently active, or upcoming.
 */
namespace LandaBex.Models;

public enum EpicFreeGameFilter
{
    Todos,
    Activos,
    Proximamente
}
