/*
 * Turns a DtoStatus into a Status model. It copies the state as text, the message and the
 * exception message, maps each entry of AllResults through the shared components mapper into
 * CustomResults, and keeps the first mapped result as CustomResultsFirst.
 */
using LanroLia.Common.Data.Model;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using System.Linq;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.TypeMappers
{
    public class StatusMapper : ModelDtoMapper
    {
        public ModelObject From(DtoStatus dtoStatus)
        {
            var result = new Status
            {
                EStatus = dtoStatus.EStatus.ToString(),
                Message = dtoStatus.Message,
                ExceptionMessage = dtoStatus.ExceptionValue?.Message
            };
            // Results are mapped only when GetResult returns non-null, and then every entry's
            // Value in AllResults is mapped.
            if (dtoStatus.GetResult() != null)
            {
                foreach (var dtoComponents in dtoStatus.AllResults)
                {
                    var res = VSAManagmentRestProvider._componentsModelMapper.Map<ModelObject>(dtoComponents.Value);
                    result.CustomResults.Add(res);
                }

            }

            // When nothing was mapped, CustomResultsFirst is left unset.
            if (result.CustomResults != null && result.CustomResults.Any())
                result.CustomResultsFirst = result.CustomResults.First();
            return result;
        }
    }
}
