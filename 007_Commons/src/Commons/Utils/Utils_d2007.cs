namespace Commons.Utils
{
}
