namespace LanroLia.Common.Localization.Converters.Models
{
}
