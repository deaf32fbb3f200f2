/*
 * Role record whose Id is a fresh GUID per instance; Uid exposes it as a string.
 */
using LanroLia.DTO;
using System;

namespace LanroLia.Common.Authentication.DTO
{
    public class DtoUserRole : DtoBase
    {
        public override string Uid => Id.ToString();
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
    }
}
