// The code was written with global usings: files without using lines rely on these.
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Threading.Tasks;
global using ALVITIA.Standard;
global using ALVITIA.Logging;
// TicketIssueModel names UnixTimestamp by an older namespace name.
global using velvifen = ALVITIA.Standard;
global using ALVITIA.Forms;
global using ALVITIA.Models;
global using ALVITIA.Framework;
global using ALVITIA.DatabaseQueries;
// The models name their column names PropertyNames.x or PropertyName.x (three files Properties.x,
// aliased there, as Properties is ALVITIA.Forms.Properties elsewhere): all are NameOf.
global using PropertyNames = ALVITIA.Standard.NameOf;
global using PropertyName = ALVITIA.Standard.NameOf;
