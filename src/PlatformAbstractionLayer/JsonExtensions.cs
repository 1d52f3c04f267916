/*
 * Deserializes JSON by writing straight into an object's instance fields rather than through its
 * properties, so types whose fields are private or readonly can still be filled. The resolver
 * chooses those fields, and the one shared settings object applies it to every ReadBareJSON call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PlatformAbstractionLayer
{
    public static class JsonExtensions
    {
        private static readonly JsonSerializerSettings bareSettings = new JsonSerializerSettings { ContractResolver = new FieldContractResolver() };

        /// <summary>
        /// Reads JSON into T's fields by their own names, private and readonly ones included, and
        /// nested objects the same way.
        /// </summary>
        public static T ReadBareJSON<T>(this string json) => JsonConvert.DeserializeObject<T>(json, bareSettings);

        private class FieldContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Only fields are offered to the serializer, public and non-public instance ones
            /// alike; properties are left out, so JSON keys must match field names.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                // Newtonsoft leaves members it judges not writable, such as readonly or private
                // fields, unset; forcing this lets every offered field be filled.
                property.Writable = true;
                return property;
            }
        }
    }
}
