/*
 * Mutable value type that pairs two coordinates with a timestamp and is copied on assignment.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity.GEntity
{
    public struct GLatLng
    {
        public double Lat;
        public double Lng;
        public DateTime DataHora;
    }
}
