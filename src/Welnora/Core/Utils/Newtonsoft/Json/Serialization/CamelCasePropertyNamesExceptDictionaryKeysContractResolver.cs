/*
 * Json.NET contract resolver that camel-cases property names like its base class but leaves
 * dictionary keys exactly as they are.
 */
using System;
using Newtonsoft.Json.Serialization;

namespace Welnora.Core.Utils.Newtonsoft.Json.Serialization
{
    public class CamelCasePropertyNamesExceptDictionaryKeysContractResolver : CamelCasePropertyNamesContractResolver
    {
        protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
        {
            JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);
            // The identity key resolver replaces the camel-casing the base class applies to
            // dictionary keys, so keys are written unchanged.
            contract.DictionaryKeyResolver = propertyName => propertyName;

            return contract;
        }
    }
}
