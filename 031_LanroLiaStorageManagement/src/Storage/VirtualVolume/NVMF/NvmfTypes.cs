namespace LanroLia.Storage.Management.Storage.VirtualVolume.NVMF
{
}
