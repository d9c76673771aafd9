unit System.Drawing.T;

interface

type
  TColor = System.Drawing.Color;

implementation

end.
