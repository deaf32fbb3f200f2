/*
 * Request body with three flags choosing which log groups, service, library or agent, go into a
 * saved zip; an omitted flag stays false.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class SaveZipLogsParams
  {
    [DataMember(Name = "is_service_logs_need")]
    public bool IsServiceLogsNeed { get; set; }

    [DataMember(Name = "is_library_logs_need")]
    public bool IsLibraryLogsNeed { get; set; }

    [DataMember(Name = "is_agent_logs_need")]
    public bool IsAgentLogsNeed { get; set; }
  }
}
