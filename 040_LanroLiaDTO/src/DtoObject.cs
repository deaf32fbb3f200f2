namespace LanroLia.DTO
{
    /// <summary>
    /// Clase básica que representa un objeto
    /// </summary>
    public sealed class DtoObject : DtoBase
    {
		/// <summary>
		/// The uid is handed unchanged to the base constructor.
		/// </summary>
		public DtoObject(string uid): base(uid)
		{			
		}
    }
}
