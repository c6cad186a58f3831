/*
 * Defines a Profile subtype that adds no members of its own.
 */
using System;
using Tekla.Structures.Geometry3d;

namespace MisaLin
{
    public class SteelProfile : Profile
    {
        /// <summary>
        /// Forwards both arguments unchanged to the Profile constructor.
        /// </summary>
        public SteelProfile(String name, Int32 id_archive) : base(name, id_archive)
        { }
    }
}
