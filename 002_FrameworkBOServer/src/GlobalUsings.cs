// The server part's files lean on the implicit usings of their original project (System, System.Collections.Generic).
global using System;
global using System.Collections.Generic;
