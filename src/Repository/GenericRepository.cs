namespace Project_Insert_Data.Repository
{
}
