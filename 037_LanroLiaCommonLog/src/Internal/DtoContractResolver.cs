/*
 * Builds serialization contracts exactly as DefaultContractResolver does, because its only
 * override hands the call straight to the base implementation and returns that result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LanroLia.Common.Log.Internal;

/// <summary>
/// The custom implementation of <see cref="DefaultContractResolver"/> class.
/// </summary>
[DebuggerStepThrough]
internal sealed class DtoContractResolver : DefaultContractResolver
{
    protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
    {
        return base.CreateProperties(type, memberSerialization);
    }
}
