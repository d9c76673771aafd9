unit Regions;

interface

implementation

// Helpers
function Twice(X: Integer): Integer;
begin
  Result := 2 * X;
end;

{ Größe of a square
  in square units }

function Area(Side: Integer): Integer;
begin
  Result := Side * Side;
end;

end.
