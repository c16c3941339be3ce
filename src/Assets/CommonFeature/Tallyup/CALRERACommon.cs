namespace CALRERACommon
{
}
