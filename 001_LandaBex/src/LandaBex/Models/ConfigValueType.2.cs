/*
 * Kinds a configuration value can hold: text, number, or boolean.
 */
using System;

namespace LandaBex.Models
{
    public enum ConfigValueType
    {
        String,
        Number,
        Boolean
    }
}
