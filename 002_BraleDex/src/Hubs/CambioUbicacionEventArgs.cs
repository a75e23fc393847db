using BraleDex.Entities;

namespace BraleDex.Hubs
{
}
