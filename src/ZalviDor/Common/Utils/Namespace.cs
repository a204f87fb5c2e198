// The namespace ZalviDor.Common.Utils, imported by FirstPartyService.
namespace ZalviDor.Common.Utils
{
}
