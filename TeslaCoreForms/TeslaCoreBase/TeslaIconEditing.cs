namespace TeslaCoreForms.TeslaCoreBase
{
}
