namespace Snow
{
}
