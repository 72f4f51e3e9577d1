/*
 * Stores a list of simple server entries together with when it was last refreshed.
 */
using LandaBex.Domain;
using System;
using System.Collections.Generic;

namespace LandaBex.Models.Servidores
{

    public class ServidoresSimpleCache
    {
        public DateTime UltimaActualizacion { get; set; }
        public List<ServidorSimpleDto> Servidores { get; set; } = new();
    }
}
