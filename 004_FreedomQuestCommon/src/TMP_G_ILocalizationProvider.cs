// TEMPORARY (helper G): stands in for 007's missing ILocalizationProvider until it exists. Delete.
namespace SyroZo.UI.Localization { public interface ILocalizationProvider { } }
