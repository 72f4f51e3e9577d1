/*
 * Reply to a create-server request, holding the new server's GUID and a status string.
 */
using System;

namespace LandaBex.Domain;

public sealed class CrearServidorResponseDto
{
    public Guid ServerId { get; set; }

    public string Status { get; set; }
}
