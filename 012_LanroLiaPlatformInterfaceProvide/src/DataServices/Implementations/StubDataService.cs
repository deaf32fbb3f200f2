/*
 * Serves and stores stub model data kept in files and addressed by a route, through
 * StubDataProviderFileBased. Reads load the whole stored list or object; writes change the loaded
 * list in memory and save it back whole, matching items by case-insensitive Id. Before list and
 * single-item reads return, model types marked with StubChangeDataIntervalAttribute get their
 * numeric members shifted once the stub file is older than the interval, and the shifted data is
 * saved, so stub values change over time. That shifting walks fields and properties by reflection,
 * recursing into non-string reference members and asking StubDataGenerator.GenerateNumber for new
 * values of members marked with StubParameterAttribute.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.StubDataServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
    public static class StubDataService
    {
        /// <summary>
        /// Loads the list stored at the route; outdated data may be varied and saved before it is
        /// returned, so two reads can differ. Throws when nothing loads.
        /// </summary>
        public static List<TModel> GetDataItems<TModel>(string objectRoute) where TModel : class
        {
            // Routes may be written with backslashes; on Linux "ui\data" becomes "ui/data", so the
            // same route works on any platform. Every public method repeats this step first.
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            var stubData = StubDataProviderFileBased.LoadData<List<TModel>>(objectRoute);
            VaryStateIfOutDated<TModel>(stubData, objectRoute);

            if (stubData == null)
                throw new InvalidOperationException($"No models found for the specified object route '{objectRoute}'.");

            return stubData;
        }

        public static TModel GetDataItem<TModel>(string objectRoute) where TModel : class
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            var stubData = StubDataProviderFileBased.LoadData<TModel>(objectRoute);
            // The single item is wrapped in a one-element list so the shared varying code can be
            // reused; false makes it save the item back as an object rather than a list, keeping
            // the stored shape.
            VaryStateIfOutDated(new List<TModel> { stubData }, objectRoute, false);

            if (stubData == null)
                throw new InvalidOperationException($"No models found for the specified object route '{objectRoute}'.");

            return stubData;
        }

        public static TData GetData<TData>(string objectRoute)
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            // Raw load with no state varying, for data that is not a model list or item.
            var stubData = StubDataProviderFileBased.LoadRawData<TData>(objectRoute);

            if (stubData == null)
                throw new InvalidOperationException($"No models found for the specified object route '{objectRoute}'.");

            return stubData;
        }

        public static void SetDataItems<TModel>(string objectRoute, List<TModel> dataItems) where TModel : class
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            if (dataItems == null)
                throw new ArgumentNullException(nameof(dataItems));

            StubDataProviderFileBased.SaveData(objectRoute, dataItems);
        }

        /// <summary>
        /// Appends without checking for an existing Id, so adding the same model twice stores two
        /// entries. The list is reloaded first, so a variation due on that read is saved along with
        /// the new item.
        /// </summary>
        public static void AddDataItem<TModel>(string objectRoute, TModel model) where TModel : ModelObject
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            var existingData = GetDataItems<TModel>(objectRoute);
            existingData.Add(model);

            StubDataProviderFileBased.SaveData(objectRoute, existingData);
        }

        /// <summary>
        /// Same as AddDataItem for many models; an empty list still rewrites the file with the
        /// current data.
        /// </summary>
        public static void AddDataItems<TModel>(string objectRoute, List<TModel> models) where TModel : ModelObject
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            if (models == null)
                throw new ArgumentNullException(nameof(models));

            var existingData = GetDataItems<TModel>(objectRoute);
            existingData.AddRange(models);

            StubDataProviderFileBased.SaveData(objectRoute, existingData);
        }

        public static TModel UpdateDataItem<TModel>(string objectRoute, TModel model) where TModel : ModelObject
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            var items = GetDataItems<TModel>(objectRoute);
            // Ids are compared ignoring case, so "ABC" matches a stored "abc"; the first match is
            // replaced by the passed instance.
            var index = items.FindIndex(m => String.Compare(m.Id, model.Id, true) == 0);
            if (index == -1)
                throw new InvalidOperationException($"The specified model '{nameof(TModel)}' with id '{model.Id}' not found.");

            items[index] = model;
            StubDataProviderFileBased.SaveData(objectRoute, items);

            return model;
        }

        /// <summary>
        /// Finds the model by its key's string form and lets the caller change that stored instance
        /// in place; the whole list, with the change, is then saved and the changed instance
        /// returned. A missing id throws, unlike RemoveDataItem.
        /// </summary>
        public static TModel UpdateDataItem<TModel>(string objectRoute, object modelUid, Action<TModel> updateModel) where TModel : ModelObject
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            if (modelUid == null)
                throw new ArgumentNullException(nameof(modelUid));

            if (updateModel == null)
                throw new ArgumentNullException(nameof(updateModel));


            var items = GetDataItems<TModel>(objectRoute);
            var id = modelUid.ToString();
            var index = items.FindIndex(m => String.Compare(m.Id, id, true) == 0);
            if (index == -1)
                throw new InvalidOperationException($"The specified model '{nameof(TModel)}' with id '{id}' not found.");

            var model = items[index];
            // The action runs on the object inside the list, so no reassignment is needed before
            // saving.
            updateModel(model);

            StubDataProviderFileBased.SaveData(objectRoute, items);

            return model;
        }

        public static bool RemoveDataItem<TModel>(string objectRoute, TModel model) where TModel : ModelObject
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            // Delegates to the Id overload, which normalizes the already normalized route again
            // with no effect.
            return RemoveDataItem<TModel>(objectRoute, model.Id);
        }

        public static bool RemoveDataItem<TModel>(string objectRoute, object modelUid) where TModel : ModelObject
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            if (modelUid == null)
                throw new ArgumentNullException(nameof(modelUid));

            var items = GetDataItems<TModel>(objectRoute);
            var id = modelUid.ToString();
            var index = items.FindIndex(m => String.Compare(m.Id, id, true) == 0);
            // A missing id returns false and leaves the file unwritten.
            if (index == -1)
                return false;

            items.RemoveAt(index);
            StubDataProviderFileBased.SaveData(objectRoute, items);

            return true;
        }

        /// <summary>
        /// Writes the object as the whole content of the route, replacing what was stored, with no
        /// Id matching; GetDataItem's varying path also uses it to save single items.
        /// </summary>
        public static TObject UpdateItem<TObject>(string objectRoute, TObject model) where TObject : class
        {
            objectRoute = objectRoute.Replace('\\', Path.DirectorySeparatorChar);
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            StubDataProviderFileBased.SaveData(objectRoute, model);

            return model;
        }

        #region private methods
        private static void VaryStateIfOutDated<TModel>(List<TModel> stubData, string objectRoute) where TModel : class
        {
            VaryStateIfOutDated(stubData, objectRoute, true);
        }

        /// <summary>
        /// Attributes are read from TModel itself, not inherited ones; without
        /// StubChangeDataIntervalAttribute the loop never runs and data stays as loaded. Each
        /// attribute is checked against the stub file's last write time: with an interval of 30
        /// seconds, a file written 45 seconds ago is varied and saved, one written 10 seconds ago
        /// is not.
        /// </summary>
        private static void VaryStateIfOutDated<TModel>(List<TModel> stubData, string objectRoute, bool saveAsList) where TModel : class
        {
            var intervalContainers = (StubChangeDataIntervalAttribute[])typeof(TModel).GetCustomAttributes(typeof(StubChangeDataIntervalAttribute), false);
            foreach (var container in intervalContainers)
            {
                var stubDataPath = StubDataProviderFileBased.BuildStubFilePathFromRoute(objectRoute);
                DateTime lastModified = File.GetLastWriteTime(stubDataPath);
                // Both sides use local time, so the file's age is a plain subtraction.
                TimeSpan lastCalculation = DateTime.Now.Subtract(lastModified);
                if (lastCalculation.TotalSeconds >= (double)container.IntervalDataUpdatingSeconds)
                {
                    VaryState(stubData);
                    // List routes are saved whole; single-item routes save the item as a single object.
                    if (saveAsList)
                        StubDataProviderFileBased.SaveData(objectRoute, stubData);
                    else
                        stubData.Select(data => UpdateItem<TModel>(objectRoute, data)).ToList();
                }
            }
        }

        private static void VaryState<TObject>(List<TObject> models) where TObject : class
        {
            foreach (var model in models)
            {
                // Members come from the declared TObject, not each item's runtime type, so members
                // only present on a derived type are left alone.
                var properties = typeof(TObject).GetProperties();
                foreach (var propInfo in properties)
                {
                    VaryMember(propInfo, model);
                }

                var fields = typeof(TObject).GetFields();
                foreach (var propInfo in fields)
                {
                    VaryMember(propInfo, model);
                }
            }
        }

        /// <summary>
        /// Only value-type members carrying StubParameterAttribute change: GenerateNumber, closed
        /// over the member's type, gets the attribute's bounds, the current value as decimal and
        /// the deviation percent, and its result is written back. Strings are left alone; other
        /// reference members are recursed into when not null, using their declared type's fields
        /// and properties.
        /// </summary>
        private static void VaryMember<TObject>(FieldInfo field, TObject model) where TObject : class
        {
            if (field.FieldType.IsValueType)
            {
                StubParameterAttribute[] attributes = (StubParameterAttribute[])field.GetCustomAttributes(typeof(StubParameterAttribute), false);
                foreach (var attribute in attributes)
                {
                    var varyStateMethod = typeof(StubDataGenerator).GetMethod("GenerateNumber");
                    MethodInfo generic = varyStateMethod.MakeGenericMethod(new[] { field.FieldType });
                    var newFieldValue = generic.Invoke(null, new object[] { Convert.ToDecimal(attribute.MinBoundary), Convert.ToDecimal(attribute.MaxBoundary), Convert.ToDecimal(field.GetValue(model)), attribute.DeviationPercent });

                    field.SetValue(model, newFieldValue);
                }
            }
            else
            {
                if (field.FieldType != typeof(string))
                {
                    var nestedModel = field.GetValue(model);
                    if (nestedModel != null)
                    {
                        var nestedFields = field.FieldType.GetFields();
                        foreach (var nestedField in nestedFields)
                            VaryMember(nestedField, nestedModel);

                        var nestedProperties = field.FieldType.GetProperties();
                        foreach (var nestedProperty in nestedProperties)
                            VaryMember(nestedProperty, nestedModel);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the field overload for properties; indexed properties are skipped because
        /// GetValue without index arguments cannot read them.
        /// </summary>
        private static void VaryMember<TObject>(PropertyInfo property, TObject model) where TObject : class
        {
            if (property.PropertyType.IsValueType)
            {
                StubParameterAttribute[] attributes = (StubParameterAttribute[])property.GetCustomAttributes(typeof(StubParameterAttribute), false);
                foreach (var attribute in attributes)
                {
                    var varyStateMethod = typeof(StubDataGenerator).GetMethod("GenerateNumber");
                    MethodInfo generic = varyStateMethod.MakeGenericMethod(new[] { property.PropertyType });
                    var newPropertyValue = generic.Invoke(null, new object[] { Convert.ToDecimal(attribute.MinBoundary), Convert.ToDecimal(attribute.MaxBoundary), Convert.ToDecimal(property.GetValue(model)), attribute.DeviationPercent });

                    property.SetValue(model, newPropertyValue);
                }
            }
            else
            {
                if (property.PropertyType != typeof(string) && property.GetIndexParameters().Length == 0)
                {
                    var nestedModel = property.GetValue(model);
                    if (nestedModel != null)
                    {
                        var nestedFields = property.PropertyType.GetFields();
                        foreach (var nestedField in nestedFields)
                            VaryMember(nestedField, nestedModel);

                        var nestedProperties = property.PropertyType.GetProperties();
                        foreach (var nestedProperty in nestedProperties)
                            VaryMember(nestedProperty, nestedModel);
                    }
                }
            }
        }
        #endregion
    }
}
