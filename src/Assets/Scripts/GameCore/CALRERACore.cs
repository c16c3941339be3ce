namespace CALRERACore
{
}
